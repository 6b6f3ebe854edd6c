/*
 * Declares P/Invoke entry points into gdi32.dll for creating and deleting a memory device context,
 * selecting a GDI object into a context, and deleting GDI objects. A context from
 * CreateCompatibleDC is released with DeleteDC.
 */
using System;

using System.Windows;
using System.Runtime.InteropServices;

namespace DxPlay
{
    /// <summary>
    /// Helper class containing Unmanaged functions and consts
    /// </summary>
    internal sealed class NativeMethods
    {
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
        public static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);
        
        [DllImport("gdi32.dll", EntryPoint = "SelectObject")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
    }
}
