using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class StartTests
{
    // The canvas as the start makes it, on a first start, painting on a bitmap
    internal static MainCanvas* Start(Bitmap bitmap = null)
    {
        File.Delete("MELDAVIA-C.sp");
        MainCanvas* c = Module1.nh(240, 240);
        *Module1.__imp_TUW_hDC = Module1.TUW_BitmapDC(bitmap ?? new Bitmap(240, 240));
        return c;
    }

    [Fact]
    public void PaintingPutsMapAndWindowsIntoTheDC()
    {
        Bitmap bitmap = new Bitmap(240, 240);
        MainCanvas* c = Start(bitmap);
        Module1.nf(c, 60, 60);
        Module1.wm_paint();
        bitmap.Save("/tmp/paint.png");
    }
}
