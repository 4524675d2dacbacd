using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time, since Start deletes a shared save file and sets a module-wide device
/// context.
/// </summary>
internal static unsafe class Kit
{
    // The canvas as the start makes it, on a first start, painting on a bitmap
    internal static MainCanvas* Start(Bitmap bitmap = null)
    {
        // Without the save file NewCanvas starts as on a first start, so every test sees the same
        // scenario.
        File.Delete("MELDAVIA-C.sp");
        MainCanvas* c = Module1.NewCanvas(240, 240);
        *Module1.__imp_TUW_hDC = Module1.TUW_BitmapDC(bitmap ?? new Bitmap(240, 240));
        return c;
    }

    // The text of a window's row, NULs as spaces, trailing spaces cut
    internal static string Row(MainCanvas* c, int wnd, int row)
    {
        // Byte 4 of a window is its row width; the text starts at byte 18, row after row.
        sbyte* m = &c->bytes[32 + wnd];
        StringBuilder s = new StringBuilder();
        for (int i = 0; i < m[4]; i++)
            s.Append(m[18 + row * m[4] + i] == 0 ? ' ' : (char)m[18 + row * m[4] + i]);
        return s.ToString().TrimEnd();
    }

    // Byte heap offset of message n
    internal static int Msg(MainCanvas* c, int n)
    {
        // The byte heap starts at bytes[32], which Text adds.
        return c->workArea[c->messageIndex + n];
    }

    internal static sbyte* Text(MainCanvas* c, int n)
    {
        return &c->bytes[32 + Msg(c, n)];
    }
}
