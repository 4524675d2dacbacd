using System.IO;
using System.Reflection;
using System.Text;

// The runtime that the program runs on: heaps, drawing, keys, text and the scratchpad.
internal partial class Module1
{
    internal static unsafe MainCanvas* mc;
    internal static int keysHeld;
    internal static int keysSeen;

    // Heap tables: t[0] = end of the table (bytes for unit 4, ints for unit 1), entries (start, end) from t[2],
    // room for 256 entries; blocks from t[514] up to limit
    internal static unsafe int AllocBlock(int* t, int unit, int limit, int size)
    {
        // First fit: a block starts at 514 * unit, just past the table, and is pushed past every
        // entry it overlaps. With unit 4 and an empty table, 10 bytes go to 2056..2065 and t[0]
        // becomes 16.
        int end = t[0] / unit;
        int start = 514 * unit;
        int i = 2;
        // A size below 1 still takes one unit, so every entry has end >= start.
        if (size < 1)
            size = 1;
        while (i < end)
        {
            // Entries are not sorted, so after each move the scan starts again from the first
            // entry.
            if (start <= t[i + 1] && t[i] <= start + size - 1)
            {
                start = t[i + 1] + 1;
                i = 2;
            }
            else
            {
                i += 2;
            }
        }
        // Returns 0 when the block would pass limit or all 256 entries are used. 0 is never a
        // block start, since blocks begin at 514 * unit.
        if (start + size > limit || end == 514)
            return 0;
        t[end] = start;
        t[end + 1] = start + size - 1;
        t[0] = (end + 2) * unit;
        return start;
    }

    internal static unsafe void FreeBlock(int* t, int unit, int p)
    {
        int end = t[0] / unit;
        for (int i = 2; i < end; i += 2)
        {
            if (t[i] == p)
            {
                // The last entry moves into the freed place, so entries do not keep their order.
                // An unknown p changes nothing.
                t[i] = t[end - 2];
                t[i + 1] = t[end - 1];
                t[0] = (end - 2) * unit;
                return;
            }
        }
    }

    // Take and give back a block of the byte heap
    internal static unsafe int AllocBytes(MainCanvas* canvas, int size)
    {
        // 98304 bytes is exactly the room between the heap at 32 and the work area at 98336.
        int p = AllocBlock((int*)Memory(canvas), 4, 98304, size);
        // The new block is cleared, so a reused block never shows the data of a freed one.
        if (p != 0)
            Fill(canvas, Memory(canvas), p, (sbyte)0, ByteBlockSize(canvas, p));
        return p;
    }

    internal static unsafe void FreeBytes(MainCanvas* canvas, int p)
    {
        FreeBlock((int*)Memory(canvas), 4, p);
    }

    // Take and give back a block of the int heap
    internal static unsafe int AllocInts(MainCanvas* canvas, int n)
    {
        // 8195 ints end at byte 98336 + 32780 = 131116, where UseFont reads the font table.
        int p = AllocBlock(WorkArea(canvas), 1, 8195, n);
        if (p != 0)
            Fill(canvas, p, 0, IntBlockSize(canvas, p));
        return p;
    }

    internal static unsafe void FreeInts(MainCanvas* canvas, int p)
    {
        FreeBlock(WorkArea(canvas), 1, p);
    }

    // Drawing on the DC that the host paints with
    internal static unsafe void setColor(DJ_Graphics* g, int colour)
    {
        g->colour = colour;
    }

    internal static unsafe void fillRect(DJ_Graphics* g, int x, int y, int w, int h)
    {
        PaintRect(g, x, y, w, h, 0);
    }

    internal static unsafe void drawRect(DJ_Graphics* g, int x, int y, int w, int h)
    {
        PaintRect(g, x, y, w, h, 1);
    }

    // Fill (frame 0) or frame a rectangle in the colour
    internal static unsafe void PaintRect(DJ_Graphics* g, int x, int y, int w, int h, int frame)
    {
        // This is a Win32 RECT of left, top, right and bottom. FillRect leaves out the right and
        // bottom edges, so the fill covers w by h pixels.
        int* r = stackalloc int[4];
        r[0] = x;
        r[1] = y;
        r[2] = x + w;
        r[3] = y + h;
        HBRUSH__* b = CreateSolidBrush((uint)g->colour);
        if (frame == 0)
            FillRect(g->prog, r, b);
        else
            FrameRect(g->prog, r, b);
        // Each call makes its own brush and deletes it, so no GDI handle is left behind.
        DeleteObject(b);
    }

    // Font ids 273, 274, 275: lines of 10, 12 and 14 pixels, characters half as wide
    internal static unsafe void getFont(TUJ_Font* f, int id)
    {
        // Id 273 gives (273 - 268) * 2 = 10 pixels high and 5 wide.
        f->height = (id - 268) * 2;
        // Pitch 1 asks for a fixed-pitch face, which window text needs: columns are placed half a
        // line height apart.
        f->handle = CreateFontA(f->height, f->height / 2, 0, 0, 400, 0, 0, 0, 0, 0, 0, 0, 1, null);
    }

    internal static unsafe void UseFont(MainCanvas* canvas, int font)
    {
        TUJ_Font* f = (TUJ_Font*)((byte*)canvas + 131116) + font;
        ((DJ_Graphics*)canvas)->font = f->handle;
        canvas->data[8410] = f->height;
    }

    // Draw len bytes at (x, y) in the colours of 164796 and 164800
    internal static unsafe void DrawText(MainCanvas* canvas, int y, int x, sbyte* str, int idx, int len)
    {
        int hdc = ((DJ_Graphics*)canvas)->prog;
        SelectObject(hdc, ((DJ_Graphics*)canvas)->font);
        SetTextColor(hdc, (uint)RgbToColourRef(canvas, *IntField(canvas, DrawForeColorOffset)));
        SetBkColor(hdc, (uint)RgbToColourRef(canvas, *IntField(canvas, DrawBackColorOffset)));
        // TextOutA takes x before y, the other way round from this method's parameters.
        TextOutA(hdc, x, y, str + idx, len);
    }

    internal static unsafe int getWidth()
    {
        return ((DJ_Graphics*)mc)->width;
    }

    internal static unsafe int getHeight()
    {
        return ((DJ_Graphics*)mc)->height;
    }

    // Paint: clear, the map cells in their clans' colours, then the visible windows
    internal static unsafe void paint(MainCanvas* canvas, DJ_Graphics g)
    {
        ClearScreen(canvas);
        int s = CellSize(canvas);
        // Only whole cells are drawn. With 240 pixels and a cell of 7, 34 cells fit and the last 2
        // pixels stay cleared.
        for (int y = 0; y < getHeight() / s; y++)
        {
            for (int x = 0; x < getWidth() / s; x++)
            {
                int p = ProvinceAt(canvas, y, x);
                if (p < 0)
                    continue;
                setColor(&g, RgbToColourRef(canvas, ByteColourRgb(canvas, (byte)ProvinceColour(canvas, p))));
                fillRect(&g, x * s, y * s, s, s);
            }
        }
        // Windows go last so they lie over the map.
        RedrawWindows(canvas);
    }

    // The keypad bits held now or pressed since the last call
    internal static unsafe int getKeypadState(MainCanvas* canvas)
    {
        // A key pressed and let go between two calls is still reported once, through keysSeen.
        int t = keysHeld | keysSeen;
        keysSeen = 0;
        return t;
    }

    // Text: position and colours (-1 keeps one)
    internal static unsafe void SetTextPosition(MainCanvas* canvas, int y, int x, int fc, int bc)
    {
        int* state = TextState(canvas);
        if (y != -1)
            state[TextRow] = y;
        if (x != -1)
            state[TextColumn] = x;
        if (fc != -1)
            state[TextFore] = fc;
        if (bc != -1)
            state[TextBack] = bc;
    }

    // A number in iKeta columns (0 or less: as many as it needs)
    internal static unsafe void WriteNumber(MainCanvas* canvas, int iVal, int iKeta)
    {
        sbyte* sbp = stackalloc sbyte[16];
        // A negative width becomes 0, and the number is padded with spaces.
        NumberText(canvas, sbp, iVal, iKeta < 0 ? 0 : iKeta, (sbyte)32);
        WriteString(canvas, sbp, 0, 0);
    }

    // n strings from (y, x), stepping w rows and v columns; returns the index after the last
    internal static unsafe int WriteStrings(MainCanvas* canvas, sbyte* sbp, int pStr, int n, int w, int v, int y, int x)
    {
        for (int i = 0; i < n; i += 1)
        {
            TextState(canvas)[TextRow] = y + w * i;
            TextState(canvas)[TextColumn] = x + v * i;
            // The + 1 steps over the NUL that ends each string.
            pStr += WriteString(canvas, sbp, pStr) + 1;
        }
        return pStr;
    }

    // Message n of the message table
    internal static unsafe void WriteMessage(MainCanvas* canvas, int n)
    {
        WriteString(canvas, Memory(canvas), WorkArea(canvas)[canvas->messageIndex + n]);
    }

    internal static unsafe void WriteMessage(MainCanvas* canvas, int n, int len)
    {
        WriteString(canvas, Memory(canvas), WorkArea(canvas)[canvas->messageIndex + n], len);
    }

    internal static unsafe void WriteMessage(MainCanvas* canvas, int n, int y, int x, int fc)
    {
        SetTextPosition(canvas, y, x, fc, -1);
        WriteMessage(canvas, n);
    }

    // A text file of the resource folder into a byte heap block, lines ended by NUL, then one more NUL
    internal static unsafe int LoadResource(MainCanvas* canvas, string name)
    {
        byte[] text;
        using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
        {
            text = new byte[s.Length];
            s.Read(text, 0, text.Length);
        }
        // The two extra bytes hold the end NULs. The block comes cleared, so they are already 0.
        // Dropping CR bytes makes n shorter than the text, never longer.
        int p = AllocBytes(canvas, text.Length + 2);
        int n = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == 13)
                continue;
            Memory(canvas)[p + n] = (sbyte)(text[i] == 10 ? 0 : text[i]);
            n++;
        }
        return p;
    }

    // Scratchpad: size 0 reads the file into p, else writes size bytes of p
    internal static unsafe void Scratchpad(MainCanvas* canvas, sbyte* p, int size)
    {
        uint n = 0;
        fixed (byte* s = Encoding.ASCII.GetBytes("MELDAVIA-C.sp\0"))
        {
            // Read access for size 0, write access otherwise. The name ends in a NUL for the ANSI
            // call.
            void* h = OpenFile(canvas, (sbyte*)s, size == 0 ? 0x80000000 : 0x40000000, 0);
            // -1 is INVALID_HANDLE_VALUE, and p is then left as it was.
            if ((long)h == -1)
                return;
            // When reading, p must have room for the whole file.
            if (size == 0)
                ReadFile(h, p, GetFileSize(h, null), &n, null);
            else
                WriteFile(h, p, (uint)size, &n, null);
            CloseHandle(h);
        }
    }
}
