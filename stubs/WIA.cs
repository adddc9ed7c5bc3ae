// Stand-in for the WIA 2.0 scripting library (Windows Image Acquisition, COM interop namespace WIA),
// a plain stand-in, not the real product. It offers one flatbed scanner. Acquiring "scans" the sheet
// on the glass: the image file named by the environment variable DALNEREL_SCANNER_IMAGE, taken as a
// 600-dpi colour scan. With the variable unset or the file missing there is no paper, and acquiring
// fails as WIA does (COMException, WIA_ERROR_PAPER_EMPTY 0x80210003).
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace WIA
{
    public enum WiaDeviceType
    {
        UnspecifiedDeviceType = 0,
        ScannerDeviceType = 1,
        CameraDeviceType = 2,
        VideoDeviceType = 3
    }

    public static class FormatID
    {
        public const string wiaFormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";
        public const string wiaFormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
        public const string wiaFormatPNG = "{B96B3CAF-0728-11D3-9D7B-0000F81EF32E}";
    }

    public class CommonDialog
    {
        public Device ShowSelectDevice(WiaDeviceType DeviceType = WiaDeviceType.UnspecifiedDeviceType,
            bool AlwaysSelectDevice = false, bool CancelError = false)
        {
            return new Device();
        }

        public object ShowTransfer(Item Item, string FormatID = "{00000000-0000-0000-0000-000000000000}",
            bool CancelError = false)
        {
            return Item.Transfer(FormatID);
        }
    }

    public class CommonDialogClass : CommonDialog
    {
    }

    public class DeviceManager
    {
        public DeviceInfos DeviceInfos { get { return new DeviceInfos(); } }
    }

    // 1-based, as the WIA collections are.
    public class DeviceInfos : IEnumerable
    {
        private readonly DeviceInfo[] infos = { new DeviceInfo() };

        public int Count { get { return infos.Length; } }

        public DeviceInfo this[object Index] { get { return infos[Convert.ToInt32(Index) - 1]; } }

        public IEnumerator GetEnumerator() { return infos.GetEnumerator(); }
    }

    public class DeviceInfo
    {
        public string DeviceID { get { return Scanner.DeviceID; } }

        public WiaDeviceType Type { get { return WiaDeviceType.ScannerDeviceType; } }

        public Device Connect() { return new Device(); }
    }

    public class Device
    {
        public string DeviceID { get { return Scanner.DeviceID; } }

        public Properties Properties { get; } = new Properties(
            new Property("Manufacturer", Scanner.Manufacturer),
            new Property("Description", Scanner.Description));

        public Items Items { get; } = new Items(new Item());
    }

    public class Properties : IEnumerable
    {
        private readonly Property[] properties;

        public Properties(params Property[] properties) { this.properties = properties; }

        public Property this[object Index]
        {
            get
            {
                foreach (Property p in properties)
                    if (Equals(p.Name, Index))
                        return p;
                throw new COMException("Property not found.", unchecked((int)0x80070057));
            }
        }

        public IEnumerator GetEnumerator() { return properties.GetEnumerator(); }
    }

    public class Property
    {
        public Property(string name, object value) { Name = name; Value = value; }

        public string Name { get; }

        // A field, because the method get_Value() of the WIA library would clash with a property's getter.
        public object Value;

        public object get_Value() { return Value; }
    }

    // 1-based, as the WIA collections are.
    public class Items : IEnumerable
    {
        private readonly Item[] items;

        public Items(params Item[] items) { this.items = items; }

        public int Count { get { return items.Length; } }

        public Item this[object Index] { get { return items[Convert.ToInt32(Index) - 1]; } }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    // The flatbed of the scanner.
    public class Item
    {
        public object Transfer(string FormatID = "{00000000-0000-0000-0000-000000000000}")
        {
            return Scanner.Scan(FormatID);
        }
    }

    public class ImageFile
    {
        private readonly Bitmap image;
        private readonly ImageFormat format;

        internal ImageFile(Bitmap image, ImageFormat format)
        {
            this.image = image;
            this.format = format;
        }

        // Writes the image in the format it was transferred in. As in WIA, an existing file is not
        // overwritten.
        public void SaveFile(string Filename)
        {
            if (File.Exists(Filename))
                throw new COMException("The file exists.", unchecked((int)0x80070050));
            MemoryStream ms = new MemoryStream();
            image.Save(ms, format);
            File.WriteAllBytes(Filename, AufloesungEintragen(ms.ToArray()));
        }

        // libgdiplus writes no resolution into the file (BMP always 96 dpi, JPEG and PNG none), so the
        // image's resolution is entered here: BMP pixels per metre, JFIF density in dpi, PNG pHYs chunk.
        private byte[] AufloesungEintragen(byte[] data)
        {
            int dpiX = (int)Math.Round(image.HorizontalResolution);
            int dpiY = (int)Math.Round(image.VerticalResolution);
            int ppmX = (int)Math.Round(image.HorizontalResolution / 0.0254);
            int ppmY = (int)Math.Round(image.VerticalResolution / 0.0254);

            if (format.Equals(ImageFormat.Bmp))
            {
                Array.Copy(BitConverter.GetBytes(ppmX), 0, data, 38, 4);
                Array.Copy(BitConverter.GetBytes(ppmY), 0, data, 42, 4);
                return data;
            }
            if (format.Equals(ImageFormat.Jpeg))
            {
                // JFIF APP0 segment right after the SOI marker: units at 13, densities at 14 and 16.
                if (data[2] == 0xFF && data[3] == 0xE0 && data[6] == 'J' && data[7] == 'F' && data[8] == 'I' && data[9] == 'F')
                {
                    data[13] = 1;
                    GrossEndian(data, 14, dpiX, 2);
                    GrossEndian(data, 16, dpiY, 2);
                }
                return data;
            }
            // PNG: the pHYs chunk goes after the signature (8 bytes) and the IHDR chunk (25 bytes).
            byte[] phys = new byte[21];
            GrossEndian(phys, 0, 9, 4);
            phys[4] = (byte)'p'; phys[5] = (byte)'H'; phys[6] = (byte)'Y'; phys[7] = (byte)'s';
            GrossEndian(phys, 8, ppmX, 4);
            GrossEndian(phys, 12, ppmY, 4);
            phys[16] = 1;                                   // unit: metre
            GrossEndian(phys, 17, (int)Crc32(phys, 4, 13), 4);
            byte[] png = new byte[data.Length + phys.Length];
            Array.Copy(data, 0, png, 0, 33);
            Array.Copy(phys, 0, png, 33, phys.Length);
            Array.Copy(data, 33, png, 33 + phys.Length, data.Length - 33);
            return png;
        }

        private static void GrossEndian(byte[] data, int offset, int value, int length)
        {
            for (int i = 0; i < length; i++)
                data[offset + i] = (byte)(value >> (8 * (length - 1 - i)));
        }

        private static uint Crc32(byte[] data, int offset, int length)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + length; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }

    internal static class Scanner
    {
        public const string DeviceID = "{6BDD1FC6-810F-11D0-BEC7-08002BE2092F}\\0000";
        public const string Manufacturer = "Stand-in";
        public const string Description = "Stand-in flatbed scanner, 600 dpi";
        public const float Dpi = 600f;

        // Scans the sheet on the glass into a 24-bit colour image of 600 dpi.
        public static ImageFile Scan(string formatID)
        {
            ImageFormat format;
            switch (formatID)
            {
                case "{00000000-0000-0000-0000-000000000000}":     // device default
                case FormatID.wiaFormatBMP: format = ImageFormat.Bmp; break;
                case FormatID.wiaFormatJPEG: format = ImageFormat.Jpeg; break;
                case FormatID.wiaFormatPNG: format = ImageFormat.Png; break;
                default: throw new COMException("The format is not supported.", unchecked((int)0x80070057));
            }

            string sheet = Environment.GetEnvironmentVariable("DALNEREL_SCANNER_IMAGE");
            if (string.IsNullOrEmpty(sheet) || !File.Exists(sheet))
                throw new COMException("There are no documents in the document feeder.", unchecked((int)0x80210003));

            Bitmap scan;
            using (Image original = Image.FromStream(new MemoryStream(File.ReadAllBytes(sheet))))
            {
                scan = new Bitmap(original.Width, original.Height, PixelFormat.Format24bppRgb);
                scan.SetResolution(Dpi, Dpi);
                using (Graphics g = Graphics.FromImage(scan))
                    g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                        0, 0, original.Width, original.Height, GraphicsUnit.Pixel);
            }
            return new ImageFile(scan, format);
        }
    }
}
