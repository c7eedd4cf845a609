// Stand-in: the scanner's SDK (NITGEN.SDK.NBioBSP) drives a device that is not here. This plain
// stand-in takes its captures from the folder named by the FENVARO_SCANNER environment variable:
// serial.txt holds the serial number, and each finger is an ISO 19794-2 FMR file (*.fmr) with an
// image file of the same name (*.fir), taken in name order and round again. No folder means no
// scanner is connected.
using System;
using System.IO;
using System.Linq;

namespace NITGEN.SDK.NBioBSP
{
    public class FingerCapture
    {
        public byte[] Fmr;
        public byte[] Fir;
        public int Quality;
        public int Minutiae;
    }

    public static class Scanner
    {
        private static string Folder { get { return Environment.GetEnvironmentVariable("FENVARO_SCANNER"); } }

        public static bool IsConnected()
        {
            return !string.IsNullOrEmpty(Folder) && Directory.Exists(Folder);
        }

        public static string SerialNumber()
        {
            if (!IsConnected()) throw new IOException("no scanner connected");
            return File.ReadAllText(Path.Combine(Folder, "serial.txt")).Trim();
        }

        /// <summary>
        /// Captures the finger-th finger (from 0). The FMR's first finger view gives the quality
        /// (byte 26) and the minutiae count (byte 27). Throws IOException when the capture fails.
        /// </summary>
        public static FingerCapture Capture(int finger)
        {
            if (!IsConnected()) throw new IOException("no scanner connected");
            string[] fmrs = Directory.GetFiles(Folder, "*.fmr").OrderBy(f => f).ToArray();
            if (fmrs.Length == 0) throw new IOException("no finger placed");
            string fmrFile = fmrs[finger % fmrs.Length];
            byte[] fmr = File.ReadAllBytes(fmrFile);
            if (fmr.Length < 28 || fmr[0] != 'F' || fmr[1] != 'M' || fmr[2] != 'R' || fmr[3] != 0)
                throw new IOException("not an ISO 19794-2 record: " + fmrFile);
            return new FingerCapture
            {
                Fmr = fmr,
                Fir = File.ReadAllBytes(Path.ChangeExtension(fmrFile, ".fir")),
                Quality = fmr[26],
                Minutiae = fmr[27],
            };
        }
    }
}
