/*
 * Checks the start-up layer: painting into the device context Kit.Start sets up, the byte and int
 * heaps, the save file, text in window rows, key and pointer input, and window geometry and
 * closing. Kit.Start deletes the save file first, so each canvas holds first-start data; only the
 * scratchpad test builds a second canvas, which reads what SaveData wrote.
 */
using System.Drawing;
using Xunit;

public unsafe class StartTests
{
    [Fact]
    public void PaintingPutsMapAndWindowsIntoTheDC()
    {
        Bitmap bitmap = new Bitmap(240, 240);
        MainCanvas* c = Kit.Start(bitmap);
        // wm_paint takes no canvas and paints into the bitmap handed to Kit.Start.
        Module1.wm_paint();
        // Lelia, the player's, at cell (30, 10): colour 39
        Assert.Equal(2, Module1.ProvinceAt(c, 30, 10));
        // Map cells are four pixels square: cell (30, 10) is x 10*4+1 = 41, y 30*4+1 = 121.
        Assert.Equal(Color.FromArgb(36, 36, 255).ToArgb(), bitmap.GetPixel(41, 121).ToArgb());
        // Sea stays the cleared background
        Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
        // The money window: white frame, "Gold" in colour 242 (green 7, red 4, blue 2) on black
        int w = c->ints[38359];
        int left = Module1.WindowLeft(c, w), top = Module1.WindowTop(c, w);
        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(left + 1, top + 1).ToArgb());
        // (smoothed: green over blue over red)
        int text = 0;
        // Smoothed text has no single exact colour, so a 20 by 10 area from the text origin is
        // scanned for greenish pixels in the channel order of the word's colour; more than five
        // means the word was drawn.
        for (int x = Module1.TextLeft(c, w); x < Module1.TextLeft(c, w) + 20; x++)
            for (int y = Module1.TextTop(c, w); y < Module1.TextTop(c, w) + 10; y++)
                if (bitmap.GetPixel(x, y).G > 64 && bitmap.GetPixel(x, y).G > bitmap.GetPixel(x, y).B && bitmap.GetPixel(x, y).B > bitmap.GetPixel(x, y).R)
                    text++;
        Assert.True(text > 5);
    }

    [Fact]
    public void HeapsGiveFindAndTakeBackBlocks()
    {
        MainCanvas* c = Kit.Start();
        // Blocks are heap offsets; the asserts only require the two not to overlap, in either
        // order.
        int a = Module1.AllocBytes(c, 100);
        int b = Module1.AllocBytes(c, 50);
        Assert.Equal(100, Module1.ByteBlockSize(c, a));
        Assert.Equal(50, Module1.ByteBlockSize(c, b));
        Assert.True(b >= a + 100 || b + 50 <= a);
        // A freed block reports size 0, its neighbour keeps its size, and the next request of the
        // same size gets the freed offset back.
        Module1.FreeBytes(c, a);
        Assert.Equal(0, Module1.ByteBlockSize(c, a));
        Assert.Equal(50, Module1.ByteBlockSize(c, b));
        Assert.Equal(a, Module1.AllocBytes(c, 100));
        // A request the heap cannot meet returns 0; the int heap behaves the same.
        Assert.Equal(0, Module1.AllocBytes(c, 100000));

        int p = Module1.AllocInts(c, 40);
        Assert.Equal(40, Module1.IntBlockSize(c, p));
        Module1.FreeInts(c, p);
        Assert.Equal(0, Module1.IntBlockSize(c, p));
        Assert.Equal(0, Module1.AllocInts(c, 9000));
    }

    [Fact]
    public void ScratchpadWritesAndReadsBack()
    {
        MainCanvas* c = Kit.Start();
        Assert.Equal(1, c->dataWork[0]);
        Assert.Equal(-1, Module1.ProvinceAt(c, 0, 0));
        // ProvinceAt reads cell (0, 0) from this entry, as the read-back shows.
        c->dataWork[26492] = 7;
        Module1.SaveData(c);
        // NewCanvas without Kit.Start keeps the file SaveData wrote.
        c = Module1.NewCanvas(240, 240);
        // Read back: no fresh map over it
        Assert.Equal(7, Module1.ProvinceAt(c, 0, 0));
        Assert.Equal(2, Module1.ProvinceAt(c, 30, 10));
    }

    [Fact]
    public void TextAndNumbersLandInAWindowsRows()
    {
        MainCanvas* c = Kit.Start();
        int w = c->ints[38350];
        Module1.ClearWindow(c, w);
        // WriteNumber right-aligns in the given width, 42 in 4 as "  42"; width 0 adds no padding,
        // and each write goes on from the current position.
        Module1.WriteNumber(c, 42, 4);
        Module1.WriteNumber(c, -5, 0);
        Assert.Equal("  42-5", Kit.Row(c, w, 0));
        // The count argument caps characters, Spring to Spr; the longer form starts at row 2,
        // column 5.
        Module1.WriteMessage(c, 34, 3);
        Module1.WriteMessage(c, 35, 2, 5, 255);
        Assert.Equal("  42-5Spr", Kit.Row(c, w, 0));
        Assert.Equal("     Summer", Kit.Row(c, w, 2));
        // WriteLine takes a heap offset from Kit.Msg, not a message number.
        Module1.WriteLine(c, Kit.Msg(c, 58), 1, -128);
        Assert.Equal("          Gold", Kit.Row(c, w, 1));
        Module1.WriteLines(c, w, Kit.Msg(c, 34), 4, 1, 0);
        Assert.Equal("Winter", Kit.Row(c, w, 3));
        // Returns the offset just past the strings written, equal to message 36's, so messages lie
        // back to back on the heap.
        Assert.Equal(Kit.Msg(c, 36), Module1.WriteStrings(c, Kit.Msg(c, 34), 2, 1, 0, 4, 2));
        Assert.Equal("  Summer", Kit.Row(c, w, 5));
        // A string longer than the rest of the row goes on at the next row
        Module1.SetTextPosition(c, 0, 15, -1, -1);
        Module1.WriteMessage(c, 127);
        Assert.Equal("Spring          offers a", Kit.Row(c, w, 0));
        Assert.Equal("n alliance.", Kit.Row(c, w, 1).Substring(0, 11));
    }

    [Fact]
    public void KeysMoveAWindowsCursor()
    {
        MainCanvas* c = Kit.Start();
        int w = c->ints[38350];
        Module1.keysSeen = 1 << 19;
        Module1.ReadKeys(c);
        Assert.Equal(1, Module1.MoveCursorByKey(c, w));
        Module1.ReadKeys(c);
        Assert.Equal(1, Module1.MoveCursorByKey(c, w));
        Module1.keysSeen = 1 << 17;
        Module1.ReadKeys(c);
        Assert.Equal(0, Module1.MoveCursorByKey(c, w));
        Module1.ReadKeys(c);
        Module1.keysSeen = 1 << 17;
        Module1.ReadKeys(c);
        Assert.Equal(5, Module1.MoveCursorByKey(c, w));
        Assert.Equal(5, Module1.CursorLine(c, w));
        // The pointer on line 2, then outside
        int y = Module1.TextTop(c, w) + (Module1.LineHeight(c, w) + Module1.LineGap(c, w)) * 2 + 3;
        Assert.Equal(2, Module1.SelectLineAt(c, w, y, Module1.TextLeft(c, w) + 5));
        Assert.Equal(2, Module1.CursorLine(c, w));
        Assert.Equal(255, Module1.SelectLineAt(c, w, 0, 0));
    }

    [Fact]
    public void WindowRules()
    {
        MainCanvas* c = Kit.Start();
        int w = c->ints[38350];
        int top = Module1.WindowTop(c, w), left = Module1.WindowLeft(c, w);
        // WindowLineAt gives -1 left of the window and on its top edge, and 0 just inside the text
        // area.
        Assert.Equal(-1, Module1.WindowLineAt(c, w, top + 1, left - 1));
        Assert.Equal(-1, Module1.WindowLineAt(c, w, top, left + 5));
        Assert.Equal(0, Module1.WindowLineAt(c, w, Module1.TextTop(c, w) + 1, left + 5));
        // Touching counts: a rectangle ending exactly at the window's top-left gives 1, one pixel
        // short gives 0.
        Assert.Equal(1, Module1.WindowOverlaps(c, w, top - 5, left - 5, top, left));
        Assert.Equal(0, Module1.WindowOverlaps(c, w, 0, 0, top - 1, left - 1));
        // Cursor line in swapped colours
        c->workArea[c->ints[32786] + 256 + Module1.WindowSlot(c, w)] = 0x1d2;
        Module1.SetCursor(c, w, 3);
        Assert.Equal(3, Module1.CursorLine(c, w));
        Module1.ColourLines(c, w);
        Assert.Equal(1, c->bytes[32 + w + 18 + 24 * 6 + 24 * 3]);
        Assert.Equal(-46, c->bytes[32 + w + 18 + 24 * 6 * 2 + 24 * 3]);
        Assert.Equal(-46, c->bytes[32 + w + 18 + 24 * 6]);
        // Closing frees the slot and the block
        Assert.Equal(1, Module1.CloseWindow(c, w));
        Assert.Equal(-1, Module1.WindowSlot(c, w));
        Assert.Equal(0, Module1.ByteBlockSize(c, w));
        Assert.Equal(0, Module1.CloseWindow(c, w));
    }
}
