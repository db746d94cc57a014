using System;
using System.IO;
using System.Runtime.InteropServices;
using AGifExport;

namespace AGifExample
{
    /// <summary>
    /// Stands in for the exporter that hosts the dialog: keeps the settings record as its raw
    /// bytes in a file, opens the dialog on it and writes it back when the dialog closes.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static unsafe Int32 Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AGifExample.exe SETTINGS_FILE");
                return 1;
            }
            CONFIG config = new CONFIG();
            Byte[] bytes = new Byte[sizeof(CONFIG)];
            if (File.Exists(args[0]))
            {
                bytes = File.ReadAllBytes(args[0]);
                Marshal.Copy(bytes, 0, (IntPtr)(&config), sizeof(CONFIG));
            }
            else
            {
                // The dialog's own starting values, since Load throws on an out-of-range record.
                config.fps = 15;
                config.colorlimit = 64;
                config.a = 255;
                config.dither = -1;
            }
            using (frmConfig form = new frmConfig(&config))
            {
                form.ShowDialog();
            }
            Marshal.Copy((IntPtr)(&config), bytes, 0, sizeof(CONFIG));
            File.WriteAllBytes(args[0], bytes);
            Console.WriteLine("droplocal={0} adaptive={1} transp={2} fps={3} loop={4} colorlimit={5} fuzz={6} r={7} g={8} b={9} a={10} dither={11}",
                config.droplocal, config.adaptive, config.transp, config.fps, config.loop, config.colorlimit,
                config.fuzz, config.r, config.g, config.b, config.a, (Dither_Method)config.dither);
            return 0;
        }
    }
}
