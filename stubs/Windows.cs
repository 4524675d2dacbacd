// Stand-in for the Windows API that the program calls (user32, gdi32, kernel32) and for the TUW host's DC
// (__imp_TUW_hDC): drawing goes to System.Drawing on the bitmap that the window shows, files to System.IO,
// message boxes to WinForms. Handles are indexes into one table of objects.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Every object is appended to one shared list, and its index serves as its handle, so each later
/// call casts the handle back to a list index; index 0 stays null.
/// </summary>
internal struct HWND__ { }
internal struct HBRUSH__ { }

internal partial class Module1
{
    private class DC
    {
        internal Graphics g;
        internal object font;
        internal uint text, back;
    }

    private class GdiFont
    {
        internal Font font;
        internal int width, height;
    }

    private static readonly List<object> handles = new List<object> { null };
    internal static unsafe int* __imp_TUW_hDC = (int*)Marshal.AllocHGlobal(4);
    internal static Form mainWindow;

    private static int Handle(object o)
    {
        handles.Add(o);
        return handles.Count - 1;
    }

    private static Color Colour(uint c)
    {
        return Color.FromArgb((int)(c & 255), (int)(c >> 8 & 255), (int)(c >> 16 & 255));
    }

    // The host: a DC that draws on a bitmap
    internal static int TUW_BitmapDC(Bitmap bitmap)
    {
        return Handle(new DC { g = Graphics.FromImage(bitmap) });
    }

    internal static unsafe int lstrlenA(sbyte* s)
    {
        int n = 0;
        while (s != null && s[n] != 0)
            n++;
        return n;
    }

    internal static unsafe int SendMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        // Only WM_CLOSE (16) is handled; every other message just repaints the main window, unlike
        // Windows, which passes the message to the window procedure.
        if (Msg == 16)
            mainWindow.Close();
        else
            mainWindow.Invalidate(true);
        return 0;
    }

    internal static unsafe int MessageBoxA(HWND__* hWnd, sbyte* lpText, sbyte* lpCaption, uint uType)
    {
        // Only the MB_YESNO button type (4) gets Yes and No buttons; any other type shows only OK,
        // unlike Windows.
        DialogResult r = System.Windows.Forms.MessageBox.Show(new string(lpText), new string(lpCaption), (uType & 15) == 4 ? MessageBoxButtons.YesNo : MessageBoxButtons.OK);
        return r == DialogResult.Yes ? 6 : r == DialogResult.No ? 7 : 1;
    }

    internal static unsafe HBRUSH__* CreateSolidBrush(uint color)
    {
        return (HBRUSH__*)Handle(new SolidBrush(Colour(color)));
    }

    internal static unsafe int DeleteObject(void* h)
    {
        ((System.IDisposable)handles[(int)h]).Dispose();
        handles[(int)h] = null;
        return 1;
    }

    internal static unsafe int FillRect(int hdc, int* r, HBRUSH__* hbr)
    {
        ((DC)handles[hdc]).g.FillRectangle((Brush)handles[(int)hbr], r[0], r[1], r[2] - r[0], r[3] - r[1]);
        return 1;
    }

    internal static unsafe int FrameRect(int hdc, int* r, HBRUSH__* hbr)
    {
        using (Pen pen = new Pen((Brush)handles[(int)hbr]))
            ((DC)handles[hdc]).g.DrawRectangle(pen, r[0], r[1], r[2] - r[0] - 1, r[3] - r[1] - 1);
        return 1;
    }

    // A fixed-pitch font of cHeight pixels a line and cWidth a character
    internal static unsafe int CreateFontA(int cHeight, int cWidth, int cEscapement, int cOrientation, int cWeight,
        uint bItalic, uint bUnderline, uint bStrikeOut, uint iCharSet, uint iOutPrecision, uint iClipPrecision,
        uint iQuality, uint iPitchAndFamily, sbyte* pszFaceName)
    {
        float size = System.Math.Min(cHeight * 0.9f, cWidth * 1.6f);
        Font font = new Font(FontFamily.GenericMonospace, size, cWeight > 400 ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
        return Handle(new GdiFont { font = font, width = cWidth, height = cHeight });
    }

    internal static int SelectObject(int hdc, int h)
    {
        DC dc = (DC)handles[hdc];
        object old = dc.font;
        dc.font = handles[h];
        return handles.IndexOf(old);
    }

    internal static uint SetTextColor(int hdc, uint color)
    {
        uint old = ((DC)handles[hdc]).text;
        ((DC)handles[hdc]).text = color;
        return old;
    }

    internal static uint SetBkColor(int hdc, uint color)
    {
        uint old = ((DC)handles[hdc]).back;
        ((DC)handles[hdc]).back = color;
        return old;
    }

    // Opaque text: each character in its cell of the selected font
    internal static unsafe int TextOutA(int hdc, int x, int y, sbyte* lpString, int c)
    {
        DC dc = (DC)handles[hdc];
        GdiFont f = (GdiFont)dc.font;
        using (SolidBrush back = new SolidBrush(Colour(dc.back)))
        using (SolidBrush text = new SolidBrush(Colour(dc.text)))
        {
            dc.g.FillRectangle(back, x, y, c * f.width, f.height);
            for (int i = 0; i < c; i++)
                dc.g.DrawString(((char)(byte)lpString[i]).ToString(), f.font, text, x + i * f.width - f.width / 4, y, StringFormat.GenericTypographic);
        }
        return 1;
    }

    internal static unsafe void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode, void* lpSecurityAttributes,
        uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile)
    {
        try
        {
            // Only CREATE_ALWAYS (2) creates a file; every other disposition opens an existing
            // one, and GENERIC_WRITE gives write-only access, never read and write, unlike
            // Windows.
            FileMode mode = dwCreationDisposition == 2 ? FileMode.Create : FileMode.Open;
            FileAccess access = (dwDesiredAccess & 0x40000000) != 0 ? FileAccess.Write : FileAccess.Read;
            return (void*)Handle(new FileStream(new string(lpFileName), mode, access));
        }
        catch (IOException)
        {
            return (void*)-1;
        }
    }

    internal static unsafe uint SetFilePointer(void* hFile, int lDistanceToMove, int* lpDistanceToMoveHigh, uint dwMoveMethod)
    {
        return (uint)((FileStream)handles[(int)hFile]).Seek(lDistanceToMove, (SeekOrigin)dwMoveMethod);
    }

    internal static unsafe uint GetFileSize(void* hFile, uint* lpFileSizeHigh)
    {
        return (uint)((FileStream)handles[(int)hFile]).Length;
    }

    internal static unsafe int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, void* lpOverlapped)
    {
        byte[] b = new byte[nNumberOfBytesToRead];
        int n = ((FileStream)handles[(int)hFile]).Read(b, 0, b.Length);
        Marshal.Copy(b, 0, (System.IntPtr)lpBuffer, n);
        *lpNumberOfBytesRead = (uint)n;
        return 1;
    }

    internal static unsafe int WriteFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToWrite, uint* lpNumberOfBytesWritten, void* lpOverlapped)
    {
        byte[] b = new byte[nNumberOfBytesToWrite];
        Marshal.Copy((System.IntPtr)lpBuffer, b, 0, b.Length);
        ((FileStream)handles[(int)hFile]).Write(b, 0, b.Length);
        *lpNumberOfBytesWritten = (uint)b.Length;
        return 1;
    }

    internal static unsafe int CloseHandle(void* hObject)
    {
        return DeleteObject(hObject);
    }
}
