using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System;
using System.Text;
using org.bouncycastle.jce.provider;
using javax.crypto;
using java.util;
using System.Linq;
using java.security;

namespace RDService
{
    class AesGcmCipher
    {
        public static int AES_KEY_SIZE_BITS = 256;
        public static int IV_SIZE_BITS = 96;
        public static int AAD_SIZE_BITS = 128;
        public static int AUTH_TAG_SIZE_BITS = 128;

        private String SECURITY_PROVIDER = "BC";
        private static String JCE_PROVIDER = BouncyCastleProvider.PROVIDER_NAME;

        /// <summary>
        /// Pass true to encrypt and false to decrypt. Encrypting appends a 16-byte tag
        /// (AUTH_TAG_SIZE_BITS / 8), and decrypting strips it. DoFinal throws
        /// InvalidCipherTextException when the tag does not verify.
        /// </summary>
        public byte[] encryptDecryptUsingSessionKey(bool cipherOperation, byte[] skey, byte[] iv, byte[] aad, byte[] data)
        {
            AeadParameters aeadParams = new AeadParameters(
                new KeyParameter(skey), AUTH_TAG_SIZE_BITS, iv, aad);
            GcmBlockCipher aed = new GcmBlockCipher(new AesEngine());
            aed.Init(cipherOperation, aeadParams);
            // GetOutputSize already counts the tag, so a 12-byte input gives a 28-byte buffer when
            // encrypting.
            byte[] cipherText = new byte[aed.GetOutputSize(data.Length)];
            int len = aed.ProcessBytes(data, 0, data.Length, cipherText, 0);
            aed.DoFinal(cipherText, len);
            return cipherText;
        }


        /**
         * generateSessionKey() method is used to generate a 32 Bytes session key based on AES Algorithm
         * @return byte[] - 32 Bytes session key
         * @throws NoSuchAlgorithmException
         */
        public byte[] generateSessionKey()
        {
            
            KeyGenerator keyGen = KeyGenerator.getInstance("AES");
            keyGen.init(AES_KEY_SIZE_BITS);
            return keyGen.generateKey().getEncoded();
        }


        /**
         * getCurrentISOTimeInUTF8() method is used to generate the Current ISO Date Time.
         * This is a common method that can be used for timestamp,iv and aad .
         * However certain amount of data needs to be extracted from time stamp to use as iv and aad.
         * @return String - ISO Time
         */

        public String getCurrentISOTimeInUTF8()
        {
            // This format always yields 19 characters. decrypt depends on that when it splits off
            // the first 19 bytes.
            return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        /**
         * generateIv() method helps us generate Iv from the timestamp passed
         * @param ts - timestamp as String
         * @return byte[] - 12 bytes
         */
        public byte[] generateIv(String ts)
        {
            // With a 19-byte timestamp, the IV is bytes 7 to 18 (19 - 12 = 7) and the AAD is bytes
            // 3 to 18 (19 - 16 = 3), so the two overlap.
            return getLastBits(ts, IV_SIZE_BITS / 8);
        }

        /**
         * generateAad() method helps us generate AAD from the timestamp passed
         * @param ts - timestamp as String
         * @return byte[] - 16 bytes
         */
        public byte[] generateAad(String ts)
        {
            return getLastBits(ts, AAD_SIZE_BITS / 8);
        }


        /**
               * Since we re using timestamp, we re using last bits as Iv and AAD.
               * @param ts - Timestamp in UTF-8
               */
        public byte[] getLastBits(String ts, int bits)
        {
            byte[] tsBytes = Encoding.UTF8.GetBytes(ts);
            // The count is in bytes. It must not exceed the timestamp's byte length, or the start
            // index goes negative and copyOfRange throws.
            return java.util.Arrays.copyOfRange(tsBytes, tsBytes.Length - bits, tsBytes.Length);
        }

        // Run this if required to Test the AES-GCM Implementation.

        public void main1()
        {
            // Round-trip check: encrypt, hash the plain text, encrypt the hash under the same key,
            // IV and AAD, then decrypt and verify.
            AesGcmCipher ag = new AesGcmCipher();

            byte[] inputData = Encoding.Default.GetBytes("UIDAI World!");


            //generate session key
            byte[] sessionKey = ag.generateSessionKey();

            //generate timestamp
            String ts = ag.getCurrentISOTimeInUTF8();

            Console.WriteLine("Plain text Hex  ---> " + byteArrayToHexString(inputData));
         
            //encrypt data
            byte[] cipherTextWithTS = ag.encrypt(inputData, sessionKey, ts);
            Console.WriteLine("Cipher text Hex ---> " + byteArrayToHexString(cipherTextWithTS));

            byte[] hash = generateHash(inputData);

            byte[] ivBytes = generateIv(ts);
            byte[] aadBytes = generateAad(ts);

            //encrypt hash with same sesion key
            byte[] encSrcHash = encryptDecryptUsingSessionKey(true, sessionKey, ivBytes, aadBytes, hash);
            
            //decrypt data
            byte[] decText = decrypt(cipherTextWithTS, sessionKey, encSrcHash);
            System.Console.WriteLine("Plain text Hex  ---> " + byteArrayToHexString(decText));
            ConvertHex(byteArrayToHexString(decText));
        }     

        public String ConvertHex(String hexString)
        {

            try
            {
                String ascii = string.Empty;

                for (int i = 0; i < hexString.Length; i += 2)
                {
                    String hs = hexString.Substring(i, 2);
                    // Each hex pair becomes one character with that code. Any parse failure prints
                    // the message and returns an empty string.
                    uint decval = System.Convert.ToUInt32(hs, 16);
                    char character = System.Convert.ToChar(decval);
                    ascii += character;

                }

                return ascii;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return string.Empty;
        }

        public string byteArrayToHexString(byte[] bytes)
        {
            java.lang.StringBuffer result = new java.lang.StringBuffer();
            for (int i = 0; i < bytes.Length; i++)
            {
                // Adding 0x100 forces three hex digits, and Substring(1) keeps the last two, so
                // 0x0A becomes "10a" and then "0a".
                result.append(java.lang.Integer.toString((bytes[i] & 0xff) + 0x100, 16).Substring(1));
            }

            return result.toString();
        }

        public static byte[] hexStringToByteArray(String data)
        {
            int k = 0;
            // The loop reads two characters per byte, so the input length must be even.
            byte[] results = new byte[data.Length / 2];
            for (int i = 0; i < data.Length;)
            {
                results[k] = (byte)(java.lang.Character.digit(data.ElementAt(i++), 16) << 4);
                results[k] += (byte)java.lang.Character.digit(data.ElementAt(i++), 16);
                k++;
            }
            return results;
        }

        /// <summary>
        /// This is a common method that allows to do the following:
        /// 1) Read the input data byte by byte and respective IV,AAD,Timestamp Bytes
        /// 2) Concat the TimeStamp information also with the output Cipher data
        /// 3) Basically this is what we would like to pass as an output along with the sessionkey encrypted.
        /// </summary>

        public byte[] encrypt(byte[] inputData, byte[] sessionKey, String ts)
        
        {
            byte[] ivBytes = generateIv(ts);
            byte[] aadBytes = generateAad(ts);

            byte[] cipherData = encryptDecryptUsingSessionKey(true, sessionKey, ivBytes, aadBytes, inputData);
            byte[] tsBytes = System.Text.Encoding.UTF8.GetBytes(ts);
            // Layout: the 19 timestamp bytes first, then the ciphertext with its tag. The receiver
            // rebuilds the IV and AAD from this prefix.
            byte[] cipherDataWithTS = new byte[cipherData.Length + tsBytes.Length];
            Array.Copy(tsBytes, 0, cipherDataWithTS, 0, tsBytes.Length);
            Array.Copy(cipherData, 0, cipherDataWithTS, tsBytes.Length, cipherData.Length);

            return cipherDataWithTS;
        }

        /// <summary>
        /// This is a common method that allows to decrypt the cipher with the hash and session key
        /// </summary>

        public byte[] decrypt(byte[] inputData, byte[] sessionKey, byte[] encSrcHash)
        {
            /*
             * To obtain the original data, prepend the received TS string to cipherData & decrypt
             */
           
            byte[] tsBytes = java.util.Arrays.copyOfRange(inputData, 0, 19);
            // The first 19 bytes are the timestamp prefix that encrypt wrote. The rest is
            // ciphertext plus tag.
            String timestamp = System.Text.Encoding.Default.GetString(tsBytes);
            byte[] cipherData = java.util.Arrays.copyOfRange(inputData, tsBytes.Length, inputData.Length);

            byte[] ivBytes = generateIv(timestamp);
            byte[] aadBytes = generateAad(timestamp);
            byte[] plainTextWithTS = encryptDecryptUsingSessionKey(false, sessionKey, ivBytes, aadBytes, cipherData);


            // The hash was encrypted with the same key, IV and AAD as the data, so the same
            // parameters decrypt it.
            byte[] srcHash = encryptDecryptUsingSessionKey(false, sessionKey, ivBytes, aadBytes, encSrcHash);
            //You will receive the srcHash from PID Data  and encrypted cipherData with the Session Key. You validate and return original input data
            if (!validateHash(srcHash, plainTextWithTS))
                throw new InvalidCipherTextException("hash of decrypted data does not match");
           
            return plainTextWithTS;
        }
        /*
         * At this point of time verify the hash with the received data & return the original input for verification
         */
        private bool validateHash(byte[] srcHash, byte[] plainTextWithTS)
        {
            // Generate the hash for the decrypted PID Data
            byte[] computedHash = generateHash(plainTextWithTS);

            // The comparison takes the same time wherever the bytes differ. A null srcHash counts
            // as a mismatch.
            if (srcHash != null && Org.BouncyCastle.Utilities.Arrays.ConstantTimeAreEqual(srcHash, computedHash))
                return true;
            else
                return false;
        }
        private string algorithm = "SHA-256";
        private int HMAC_SIZE = 32;

        /**
            * This is a common generateHash() method which could be used at both src/test side to calculate the hash.
            * 
            * @param message - data to be hashed
            * @return byte[] - SHA-256 digest
               */
        public byte[] generateHash(byte[] message)
        {
            MessageDigest messageDigest = MessageDigest.getInstance(algorithm);
            messageDigest.reset();
            // HMAC_SIZE is overwritten with the digest length, which is 32 for SHA-256.
            HMAC_SIZE = messageDigest.getDigestLength();

            return messageDigest.digest(message);
        }
    }
}
