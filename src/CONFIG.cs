using System;
using System.Runtime.InteropServices;

/// <summary>
/// The exporter's native settings record that frmConfig reads and writes through a pointer;
/// sequential layout puts each field at the byte position frmConfig uses, 28 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CONFIG
{
    public Byte droplocal;
    public Byte adaptive;
    public Byte transp;
    public Int32 fps;
    public Int32 loop;
    public Int32 colorlimit;
    public Int32 fuzz;
    public Byte r;
    public Byte g;
    public Byte b;
    public Byte a;
    public Int32 dither;
}
