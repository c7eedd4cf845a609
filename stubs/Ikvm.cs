// Stand-in: IKVM's Java class library and its BouncyCastle provider are not served on NuGet.
// Only the members AesGcmCipher calls, doing the work with .NET and Portable.BouncyCastle.
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace java.lang
{
    public class StringBuffer
    {
        private readonly StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Java's StringBuffer methods are synchronized; this append takes no lock.
        /// </summary>
        public StringBuffer append(string s) { sb.Append(s); return this; }
        public string toString() { return sb.ToString(); }
    }

    public static class Integer
    {
        /// <summary>
        /// Java accepts any radix from 2 to 36. Convert.ToString here accepts only 2, 8, 10 or 16
        /// and throws for any other.
        /// </summary>
        public static string toString(int i, int radix)
        {
            return i < 0 ? "-" + Convert.ToString(-(long)i, radix) : Convert.ToString(i, radix);
        }
    }

    public static class Character
    {
        public static int digit(char ch, int radix)
        {
            int d = char.IsDigit(ch) ? ch - '0' : char.IsLetter(ch) ? char.ToLowerInvariant(ch) - 'a' + 10 : -1;
            return d >= 0 && d < radix ? d : -1;
        }
    }
}

namespace java.util
{
    public static class Arrays
    {
        public static byte[] copyOfRange(byte[] original, int from, int to)
        {
            if (from < 0 || from > original.Length) throw new IndexOutOfRangeException();
            if (from > to) throw new ArgumentException(from + " > " + to);
            byte[] copy = new byte[to - from];
            Array.Copy(original, from, copy, 0, Math.Min(to, original.Length) - from);
            return copy;
        }
    }
}

namespace java.security
{
    public class MessageDigest
    {
        private readonly IDigest engine;
        private MessageDigest(IDigest engine) { this.engine = engine; }
        public static MessageDigest getInstance(string algorithm) { return new MessageDigest(DigestUtilities.GetDigest(algorithm)); }
        public void reset() { engine.Reset(); }
        public int getDigestLength() { return engine.GetDigestSize(); }
        public byte[] digest(byte[] input) { return DigestUtilities.DoFinal(engine, input); }
    }
}

namespace javax.crypto
{
    public class SecretKey
    {
        private readonly byte[] encoded;
        public SecretKey(byte[] encoded) { this.encoded = encoded; }
        public byte[] getEncoded() { return encoded; }
    }

    public class KeyGenerator
    {
        private readonly CipherKeyGenerator generator;
        private KeyGenerator(CipherKeyGenerator generator) { this.generator = generator; }
        public static KeyGenerator getInstance(string algorithm) { return new KeyGenerator(GeneratorUtilities.GetKeyGenerator(algorithm)); }
        public void init(int keysize) { generator.Init(new KeyGenerationParameters(new SecureRandom(), keysize)); }
        public SecretKey generateKey() { return new SecretKey(generator.GenerateKey()); }
    }
}

namespace org.bouncycastle.jce.provider
{
    public static class BouncyCastleProvider
    {
        public const string PROVIDER_NAME = "BC";
    }
}
