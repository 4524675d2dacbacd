/*
 * Keeps a table of up to 256 text windows whose records sit in a byte memory block inside the
 * canvas, writes characters and per-cell colours into them, and draws them. Text output goes
 * through a shared five-entry text state (row, column, fore, back, window). The WriteString
 * overloads fill that state, then copy bytes into the window's character grid and advance the
 * position, wrapping to following rows. A second half of the window table packs colours and a
 * cursor line for each slot; SetCursor and ColourLines use it to highlight one line. Drawing is
 * separate from writing: RedrawWindows draws every visible window and RedrawChanged draws only
 * flagged ones. CheckEvents scans per-clan states and raises at most one prompt or message per
 * call.
 */
using System;

internal partial class Module1
{
    // Canvas layout
    private const int MemoryOffset = 32;
    private const int WorkOffset = 98336;
    /// <summary>
    /// TextStateOffset and WindowTableOffset hold int indexes into the work area, not addresses;
    /// TextState and WindowTable add them to the WorkArea pointer each time they are called.
    /// </summary>
    private const int TextStateOffset = 131140;
    private const int WindowTableOffset = 131144;
    private const int DataOffset = 131148;
    private const int RefreshRequestOffset = 131168;
    private const int TurnClanOffset = 131176;
    private const int InputChangedOffset = 153348;
    private const int WindowChangedOffset = 153356;
    private const int InputModeOffset = 153364;
    private const int ScreenWindowOffset = 153400;
    private const int InputFlagOffset = 153416;
    private const int DrawForeColorOffset = 164796;
    private const int DrawBackColorOffset = 164800;
    private const int KeyUpOffset = 164808;
    private const int KeyDownOffset = 164812;

    // Text state entries
    private const int TextRow = 0;
    private const int TextColumn = 1;
    private const int TextFore = 2;
    private const int TextBack = 3;
    /// <summary>
    /// The five entries are consecutive and in this order, because the information-array overloads
    /// of WriteString fill them with a loop over k = 0..4.
    /// </summary>
    private const int TextWindow = 4;

    // Window attributes
    private const int WndVisible = 0;
    private const int WndLines = 3;
    private const int WndColumns = 4;
    private const int WndTopMargin = 7;
    private const int WndBackRed = 9;
    private const int WndBackGreen = 10;
    private const int WndBackBlue = 11;
    private const int WndBorder = 12;
    private const int WndBorderRed = 13;
    private const int WndBorderGreen = 14;
    private const int WndBorderBlue = 15;
    private const int WndDirty = 17;
    /// <summary>
    /// Characters start at WndText and two planes of lines*columns bytes follow: the foreground
    /// plane, then the background plane. A cell at row r, column c has its character at window +
    /// WndText + r*columns + c, and its colours one and two plane sizes further on.
    /// </summary>
    private const int WndText = 18;

    /// <summary>
    /// The offset is in bytes from the canvas start, so callers pass the layout constants above and
    /// never int indexes.
    /// </summary>
    private static unsafe int* IntField(MainCanvas* canvas, int offset)
    {
        return (int*)((byte*)canvas + offset);
    }

    /// <summary>
    /// Window handles such as pWnd, iNo and p are byte indexes into this memory, and attributes are
    /// read relative to them.
    /// </summary>
    private static unsafe sbyte* Memory(MainCanvas* canvas)
    {
        return (sbyte*)((byte*)canvas + MemoryOffset);
    }

    /// <summary>
    /// Indexes into this area count ints, not bytes.
    /// </summary>
    private static unsafe int* WorkArea(MainCanvas* canvas)
    {
        return IntField(canvas, WorkOffset);
    }

    private static unsafe int* TextState(MainCanvas* canvas)
    {
        return WorkArea(canvas) + *IntField(canvas, TextStateOffset);
    }

    private static unsafe int* WindowTable(MainCanvas* canvas)
    {
        return WorkArea(canvas) + *IntField(canvas, WindowTableOffset);
    }

    /// <summary>
    /// The int chosen is data + 48 × (turn clan value) + 2380 + index. For example, turn clan 2 and
    /// index 5 give data + 96 + 2380 + 5 = data + 2481 ints.
    /// </summary>
    private static unsafe int* DiplomaticState(MainCanvas* canvas, int button)
    {
        return IntField(canvas, DataOffset) + *IntField(canvas, TurnClanOffset) * 48 + 2380 + button;
    }

    /// <summary>
    /// All five entries are overwritten, so later WriteString calls without position arguments
    /// continue from this point.
    /// </summary>
    private static unsafe void SetTextState(MainCanvas* canvas, int iY, int iX, int iFC, int iBC, int iNo)
    {
        int* state = TextState(canvas);
        state[TextRow] = iY;
        state[TextColumn] = iX;
        state[TextFore] = iFC;
        state[TextBack] = iBC;
        state[TextWindow] = iNo;
    }

    /// <summary>
    /// The cursor is moved in the slot's info word first, so that ColourLines swaps colours on the
    /// new line. The window is then marked dirty for RedrawChanged and the window-changed flag is
    /// raised.
    /// </summary>
    private static unsafe void SelectLine(MainCanvas* canvas, int pWnd, int iPos)
    {
        SetCursor(canvas, pWnd, iPos);
        ColourLines(canvas, pWnd);
        Memory(canvas)[pWnd + WndDirty] = 1;
        *IntField(canvas, WindowChangedOffset) = 1;
    }

    // Line of a window at a screen point (-1 if outside)
    internal static unsafe int WindowLineAt(MainCanvas* canvas, int iNo, int y, int x)
    {
        int line;
        int left = WindowLeft(canvas, iNo);
        // The right edge is inclusive: x equal to left + width still counts as inside.
        if (x < left || left + WindowWidth(canvas, iNo) < x)
        {
            line = -1;
        }
        else
        {
            // The top margin byte is scaled by getHeight()/240, with the multiplication done
            // before the integer division. For example, margin 24 with getHeight() 480 moves the
            // first line down by 48.
            y = y - (WindowTop(canvas, iNo) + Memory(canvas)[iNo + WndTopMargin] * getHeight() / 240);
            if (y < 0)
            {
                line = -1;
            }
            else
            {
                y = y / (LineHeight(canvas, iNo) + LineGap(canvas, iNo));
                if (y >= Memory(canvas)[iNo + WndLines])
                    line = -1;
                else
                    line = y;
            }
        }
        return line;
    }

    // Window area check
    internal static unsafe int WindowOverlaps(MainCanvas* canvas, int p, int iFY, int iFX, int iTY, int iTX)
    {
        int top = WindowTop(canvas, p);
        int left = WindowLeft(canvas, p);
        // The window's extent is turned into inclusive corners, hence the -1, before it is
        // compared with the given rectangle.
        return RectsOverlap(canvas, top, left, top + WindowHeight(canvas, p) - 1, left + WindowWidth(canvas, p) - 1, iFY, iFX, iTY, iTX);
    }

    // Draw a window
    internal static unsafe void DrawWindow(MainCanvas* canvas, int iNo)
    {
        sbyte* mem = Memory(canvas);
        int top = WindowTop(canvas, iNo);
        int left = WindowLeft(canvas, iNo);
        int height = WindowHeight(canvas, iNo);
        int width = WindowWidth(canvas, iNo);
        // Colour bytes are stored signed, so each one goes through UnsignedByte before
        // ColourRefOf.
        setColor((DJ_Graphics*)canvas, ColourRefOf(canvas, UnsignedByte(canvas, mem[iNo + WndBackRed]), UnsignedByte(canvas, mem[iNo + WndBackGreen]), UnsignedByte(canvas, mem[iNo + WndBackBlue])));
        fillRect((DJ_Graphics*)canvas, left, top, width, height);
        // A border byte of -1 means no border. Any other value is the inset on all sides: border 2
        // on a 100x50 window draws a 96x46 rectangle at left+2, top+2.
        if (mem[iNo + WndBorder] != -1)
        {
            setColor((DJ_Graphics*)canvas, ColourRefOf(canvas, UnsignedByte(canvas, mem[iNo + WndBorderRed]), UnsignedByte(canvas, mem[iNo + WndBorderGreen]), UnsignedByte(canvas, mem[iNo + WndBorderBlue])));
            int border = mem[iNo + WndBorder];
            drawRect((DJ_Graphics*)canvas, left + border, top + border, width - border * 2, height - border * 2);
        }
        for (int line = 0; line < mem[iNo + WndLines]; line += 1)
            DrawWindowLine(canvas, iNo, line);
    }

    // Draw one line of a window in runs of the same colours
    internal static unsafe void DrawWindowLine(MainCanvas* canvas, int pNo, int iY)
    {
        sbyte* mem = Memory(canvas);
        // The loop below overwrites the shared draw colours, so the back colour is saved here and
        // restored after the last run.
        int savedBack = *IntField(canvas, DrawBackColorOffset);
        int lineStart = pNo + WndText + mem[pNo + WndColumns] * iY;
        int area = mem[pNo + WndLines] * mem[pNo + WndColumns];
        // iY changes here from a line index to a pixel y: the text top plus the line index times
        // the pitch.
        iY = TextTop(canvas, pNo) + (LineHeight(canvas, pNo) + LineGap(canvas, pNo)) * iY;
        int left = TextLeft(canvas, pNo);
        int col = 0;
        while (col < mem[pNo + WndColumns])
        {
            *IntField(canvas, DrawForeColorOffset) = ByteColourRgb(canvas, (byte)UnsignedByte(canvas, mem[lineStart + col + area]));
            *IntField(canvas, DrawBackColorOffset) = ByteColourRgb(canvas, (byte)UnsignedByte(canvas, mem[lineStart + col + area * 2]));
            int run = 0;
            // A run grows while the character is non-zero and the background matches the run's
            // first cell. The foreground must match too, except on a space (32), which joins the
            // run even with another foreground.
            while (run + col < mem[pNo + WndColumns])
            {
                if (mem[lineStart + col + run] == 0
                    || *IntField(canvas, DrawBackColorOffset) != ByteColourRgb(canvas, (byte)UnsignedByte(canvas, mem[lineStart + col + run + area * 2]))
                    || *IntField(canvas, DrawForeColorOffset) != ByteColourRgb(canvas, (byte)UnsignedByte(canvas, mem[lineStart + col + run + area])) && mem[lineStart + col + run] != 32)
                    break;
                run += 1;
            }
            // A zero character at the start of a run gives a run of 0, so that column is skipped
            // without drawing.
            if (run == 0)
            {
                col += 1;
            }
            else
            {
                // Each column is half a line height wide. With a line height of 16, column 5
                // starts at left + 40.
                DrawText(canvas, iY, left + LineHeight(canvas, pNo) / 2 * col, mem, lineStart + col, run);
                col += run;
            }
        }
        *IntField(canvas, DrawBackColorOffset) = savedBack;
    }

    // Set colours of a line part
    internal static unsafe void SetLineColours(MainCanvas* canvas, int iFC, int iBC, int iY, int iX, int iLen)
    {
        sbyte* mem = Memory(canvas);
        // Works on the window held in the text state rather than on a passed handle, which is why
        // ColourLines sets TextWindow before calling this. Only the colour planes change;
        // characters are left as they are.
        int wnd = TextState(canvas)[TextWindow];
        int columns = mem[wnd + WndColumns];
        int area = mem[wnd + WndLines] * columns;
        int pos = wnd + WndText + iY * columns + iX;
        // A length of 0 means a full row's worth of columns counted from iX.
        if (iLen == 0)
            iLen = columns;
        Fill(canvas, mem, pos + area, (sbyte)iFC, iLen);
        Fill(canvas, mem, pos + area * 2, (sbyte)iBC, iLen);
    }

    // Character string placement
    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str, int iY, int iX, int iFC, int iBC, int iNo)
    {
        // These overloads store the position and colours, then write from index 0. A length of 0
        // tells the core overload to use the whole string.
        SetTextState(canvas, iY, iX, iFC, iBC, iNo);
        WriteString(canvas, str, 0, 0);
    }

    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str, int iY, int iX, int iFC, int iBC, int iNo, int iIdx)
    {
        SetTextState(canvas, iY, iX, iFC, iBC, iNo);
        WriteString(canvas, str, iIdx, 0);
    }

    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str, int iY, int iX, int iFC, int iBC, int iNo, int iIdx, int iLen)
    {
        SetTextState(canvas, iY, iX, iFC, iBC, iNo);
        WriteString(canvas, str, iIdx, iLen);
    }

    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str)
    {
        WriteString(canvas, str, 0, 0);
    }

    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str, int* ia)
    {
        WriteString(canvas, str, ia, 0);
    }

    // Placement from an information array (-1 keeps the current value)
    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str, int* ia, int iIdx)
    {
        // Layout at iIdx: string index, length, then the five text-state entries in state order.
        // An entry of -1 leaves the current value unchanged.
        for (int k = 0; k < 5; k += 1)
        {
            if (ia[iIdx + 2 + k] != -1)
                TextState(canvas)[k] = ia[iIdx + 2 + k];
        }
        // Passes the string index and the length to the core overload as iIdx and iLen.
        WriteString(canvas, str, ia[iIdx], ia[iIdx + 1]);
    }

    // Placement from byte data
    internal static unsafe void WriteString(MainCanvas* canvas, sbyte* str, sbyte* sbp, int iIdx)
    {
        // Bytes are read unsigned, so no -1 skip is possible here: all five entries are
        // overwritten.
        for (int k = 0; k < 5; k += 1)
            TextState(canvas)[k] = UnsignedByte(canvas, sbp[iIdx + 3 + k]);
        // The string index is little-endian over two bytes. For example, 0x10, 0x02 gives 16 +
        // 2*256 = 528. Byte 2 is the length.
        WriteString(canvas, str, UnsignedByte(canvas, sbp[iIdx]) + UnsignedByte(canvas, sbp[iIdx + 1]) * 256, UnsignedByte(canvas, sbp[iIdx + 2]));
    }

    internal static unsafe int WriteString(MainCanvas* canvas, sbyte* str, int iIdx)
    {
        return WriteString(canvas, str, iIdx, 0);
    }

    // Write a string at the current position, wrapping to the next line
    internal static unsafe int WriteString(MainCanvas* canvas, sbyte* str, int iIdx, int iLen)
    {
        sbyte* mem = Memory(canvas);
        int* state = TextState(canvas);
        int columns = mem[state[TextWindow] + WndColumns];
        int area = mem[state[TextWindow] + WndLines] * columns;
        int pos = state[TextWindow] + WndText + state[TextRow] * columns + state[TextColumn];
        // A length of 0, a negative length, or one longer than the string at iIdx is replaced by
        // the string's full length from iIdx.
        if (iLen <= 0 || StringLength(canvas, str, iIdx) < iLen)
            iLen = StringLength(canvas, str, iIdx);
        int room = columns - state[TextColumn];
        int c = 0;
        // This counts how many bytes fit in the room left on the row. A negative byte starts a
        // two-byte character, so both of its bytes are counted together.
        while (c < room && c < iLen)
        {
            // Double-byte character
            if (str[iIdx + c] < 0)
                c += 1;
            c += 1;
        }
        // If the last two-byte character would straddle the row end, room shrinks by one so the
        // character moves whole to the next row. For example, room 3 with two such characters
        // gives c = 4 and room 2. With only one column left, nothing is written on this row.
        if (c > room)
            room -= 1;
        int count = iLen < room ? iLen : room;
        state[TextColumn] += count;
        // When the row is filled exactly, the position wraps to column 0 of the next row, even if
        // the string ended right at the row end.
        if (count == room)
        {
            state[TextColumn] = 0;
            state[TextRow] += 1;
        }
        CopyBytes(canvas, mem, pos, str, iIdx, count);
        Fill(canvas, mem, pos + area, (sbyte)state[TextFore], count);
        Fill(canvas, mem, pos + area * 2, (sbyte)state[TextBack], count);
        // Any bytes left over are written from the next row by recursion. The return value is the
        // total length, which WriteLines uses to step past the terminator.
        if (count != iLen)
            WriteString(canvas, str, iIdx + count, iLen - count);
        return iLen;
    }

    // Integer output
    internal static unsafe void WriteNumber(MainCanvas* canvas, int iVal, int iKeta, int iY, int iX, int iFC, int iBC, int iNo)
    {
        SetTextState(canvas, iY, iX, iFC, iBC, iNo);
        WriteNumber(canvas, iVal, iKeta);
    }

    // Window table initialization
    internal static unsafe void MakeWindowTable(MainCanvas* canvas)
    {
        *IntField(canvas, WindowTableOffset) = AllocInts(canvas, 512);
        // The 512 ints form two halves. The first 256 hold window handles, with 0 marking a free
        // slot. The second 256 hold per-slot info: bits 0-7 fore, bits 8-15 back, and bits 16 and
        // up the cursor line. Zeroing leaves every slot free.
        Fill(canvas, WorkArea(canvas), *IntField(canvas, WindowTableOffset), 0, 512);
        MakeTextState(canvas);
    }

    // Open a window in a free slot
    internal static unsafe int OpenWindow(MainCanvas* canvas, int* ip, int iIdx)
    {
        // Takes the first free slot. A return of 0 means the table is full, which cannot be
        // confused with a window, since 0 marks free slots.
        int slot = 0;
        while (slot < 256 && WindowTable(canvas)[slot] != 0)
            slot += 1;
        if (slot == 256)
            return 0;
        // The info word is cleared before the record is stored, so a new window starts with cursor
        // 0 and colours 0 even if its slot was used before.
        WindowTable(canvas)[256 + slot] = 0;
        WindowTable(canvas)[slot] = MakeWindowRecord(canvas, ip, iIdx);
        return WindowTable(canvas)[slot];
    }

    /// <summary>
    /// Same as the int overload, but the window record is built from byte data.
    /// </summary>
    internal static unsafe int OpenWindow(MainCanvas* canvas, sbyte* ip, int iIdx)
    {
        int slot = 0;
        while (slot < 256 && WindowTable(canvas)[slot] != 0)
            slot += 1;
        if (slot == 256)
            return 0;
        WindowTable(canvas)[256 + slot] = 0;
        WindowTable(canvas)[slot] = MakeWindowRecord(canvas, ip, iIdx);
        return WindowTable(canvas)[slot];
    }

    // Move the selection by key
    internal static unsafe int MoveCursorByKey(MainCanvas* canvas, int pWnd)
    {
        int pos = CursorLine(canvas, pWnd);
        if (*IntField(canvas, KeyUpOffset) == 1)
        {
            int previous = pos;
            pos = pos - 1;
            if (previous == 0)
                pos = Memory(canvas)[pWnd + WndLines] - 1;
            SelectLine(canvas, pWnd, pos);
        }
        if (*IntField(canvas, KeyDownOffset) == 1)
        {
            pos = pos + 1;
            if (pos == Memory(canvas)[pWnd + WndLines])
                pos = 0;
            SelectLine(canvas, pWnd, pos);
        }
        return pos;
    }

    // Select the line under the pointer (255 if none)
    internal static unsafe int SelectLineAt(MainCanvas* canvas, int pWnd, int iY, int iX)
    {
        // A zero window returns -1 without changing anything.
        if (pWnd == 0)
            return -1;
        int current = CursorLine(canvas, pWnd);
        int left = TextLeft(canvas, pWnd);
        int lineHeight = LineHeight(canvas, pWnd);
        // Uses the same column width as DrawWindowLine, half a line height per column.
        int width = lineHeight * Memory(canvas)[pWnd + WndColumns] / 2;
        for (int line = 0; line < Memory(canvas)[pWnd + WndLines]; line += 1)
        {
            int top = TextTop(canvas, pWnd) + (lineHeight + LineGap(canvas, pWnd)) * line;
            // The comparisons are strict, so pixels exactly on a line's edges miss it.
            if (top < iY && iY < top + lineHeight && left < iX && iX < left + width)
            {
                if (current != line)
                    SelectLine(canvas, pWnd, line);
                return line;
            }
        }
        // 255 is the cursor value for "no line". Any window with fewer than 255 lines then has no
        // highlighted line in ColourLines.
        if (current != 255)
            SelectLine(canvas, pWnd, 255);
        return 255;
    }

    // Close a window
    internal static unsafe int CloseWindow(MainCanvas* canvas, int p)
    {
        // A handle that is not in the table returns 0. Otherwise the slot is cleared before the
        // record's memory is freed. The info word stays as it is until OpenWindow resets it.
        int slot = WindowSlot(canvas, p);
        if (slot == -1)
            return 0;
        WindowTable(canvas)[slot] = 0;
        FreeBytes(canvas, p);
        return 1;
    }

    // Slot of a window (-1 if not found)
    internal static unsafe int WindowSlot(MainCanvas* canvas, int p)
    {
        for (int slot = 0; slot < 256; slot += 1)
        {
            if (WindowTable(canvas)[slot] == p)
                return slot;
        }
        return -1;
    }

    // Cursor position of a window
    internal static unsafe int CursorLine(MainCanvas* canvas, int pWnd)
    {
        // With no window this returns 256. Otherwise it returns the upper bits of the slot's info
        // word.
        if (pWnd == 0)
            return 256;
        return WindowTable(canvas)[256 + WindowSlot(canvas, pWnd)] >> 16;
    }

    internal static unsafe int WriteStrings(MainCanvas* canvas, int pStr, int n, int w, int v, int y, int x)
    {
        // Forwards with the canvas memory as the string source.
        return WriteStrings(canvas, Memory(canvas), pStr, n, w, v, y, x);
    }

    // Write a string and redraw
    internal static unsafe void WriteAndRedraw(MainCanvas* canvas, int pStr)
    {
        WriteString(canvas, Memory(canvas), pStr);
        // Redraws every visible window, not only the dirty ones.
        RedrawWindows(canvas);
    }

    // Write a string, go to the next line and redraw
    internal static unsafe void WriteLineAndRedraw(MainCanvas* canvas, int pStr)
    {
        WriteString(canvas, Memory(canvas), pStr);
        // Always moves to the start of the next row, wherever the string ended.
        TextState(canvas)[TextColumn] = 0;
        TextState(canvas)[TextRow] += 1;
        RedrawWindows(canvas);
    }

    // Redraw all visible windows
    internal static unsafe void RedrawWindows(MainCanvas* canvas)
    {
        for (int slot = 0; slot < 256; slot += 1)
        {
            int wnd = WindowTable(canvas)[slot];
            // A window is drawn only when its visible byte is exactly 1. Dirty flags are left
            // unchanged.
            if (wnd != 0 && Memory(canvas)[wnd + WndVisible] == 1)
                DrawWindow(canvas, wnd);
        }
    }

    // Set line colours, highlighting the cursor line
    internal static unsafe void ColourLines(MainCanvas* canvas, int pWnd)
    {
        int info = WindowTable(canvas)[256 + WindowSlot(canvas, pWnd)];
        int fore = info & 255;
        int back = info >> 8 & 255;
        int cursor = info >> 16;
        // SetLineColours acts on the text-state window, so TextWindow is switched here. It stays
        // switched after this method returns.
        TextState(canvas)[TextWindow] = pWnd;
        for (int line = 0; line < Memory(canvas)[pWnd + WndLines]; line += 1)
        {
            int lineFore = fore;
            int lineBack = back;
            // When the info word's fore and back are equal, each line takes its foreground from
            // CellFore for column 0, or from CellBack when that is 0, and its background is 0.
            if (fore == back)
            {
                lineFore = CellFore(canvas, line, 0);
                lineBack = 0;
                if (lineFore == 0)
                    lineFore = CellBack(canvas, line, 0);
            }
            // The cursor line gets its fore and back swapped, which is how the selected line is
            // shown.
            if (line == cursor)
                SetLineColours(canvas, lineBack, lineFore, line, 0, 0);
            else
                SetLineColours(canvas, lineFore, lineBack, line, 0, 0);
        }
    }

    // Redraw changed windows
    internal static unsafe void RedrawChanged(MainCanvas* canvas)
    {
        for (int slot = 0; slot < 256; slot += 1)
        {
            int wnd = WindowTable(canvas)[slot];
            if (wnd != 0 && Memory(canvas)[wnd + WndDirty] == 1)
            {
                // The flag is cleared before drawing, so a window is drawn once per raised flag.
                Memory(canvas)[wnd + WndDirty] = 0;
                DrawWindow(canvas, wnd);
            }
        }
    }

    internal static unsafe void jp(MainCanvas* canvas, int pWnd, int pInf, int pSTr)
    {
    }

    // Set Position
    internal static unsafe void SetCursor(MainCanvas* canvas, int pWnd, int iPos)
    {
        int wkPos = WindowTable(canvas)[256 + WindowSlot(canvas, pWnd)];
        // Keeps the low 16 colour bits and replaces the rest with the line. For example, info
        // 0x0704 with iPos 3 becomes 0x00030704.
        WindowTable(canvas)[256 + WindowSlot(canvas, pWnd)] = (wkPos & 65535) + iPos * 65536;         // Cursor Position
    }

    // Draw a line ( x : if -1 , use current position , if -128 Center )
    internal static unsafe void WriteLine(MainCanvas* canvas, int pStr, int y, int x)
    {
        // The row is always set. A column of -128 centres the string: 20 columns and a 7-byte
        // string give column 6. A column of -1 keeps the current column.
        TextState(canvas)[TextRow] = y;
        if (x == -128)
            TextState(canvas)[TextColumn] = (Memory(canvas)[TextState(canvas)[TextWindow] + WndColumns] - StringLength(canvas, Memory(canvas), pStr)) / 2;     // mc_charsPerLine
        else if (x != -1)
            TextState(canvas)[TextColumn] = x;
        WriteString(canvas, Memory(canvas), pStr);
    }

    // Draw an array
    internal static unsafe void WriteArray(MainCanvas* canvas, int pWnd, int pIdx)
    {
        WriteArray(canvas, pWnd, Memory(canvas), pIdx);
    }

    // Draw an array held in the work area
    internal static unsafe void WriteArray(MainCanvas* canvas, int pWnd, sbyte* sbp, int pIdx)
    {
        // Only the clearing uses pWnd. The strings go to the window currently held in the text
        // state.
        ClearWindow(canvas, pWnd, (sbyte)32);                                   // Clear
        // Layout at pIdx: row step, column step, count, then that many string indexes. String i is
        // placed at row step*i and column step*i. For example, steps 2 and 0 with count 3 give
        // rows 0, 2 and 4.
        for (int i = 0; i < WorkArea(canvas)[pIdx + 2]; i += 1)
        {
            TextState(canvas)[TextRow] = WorkArea(canvas)[pIdx] * i;
            TextState(canvas)[TextColumn] = WorkArea(canvas)[pIdx + 1] * i;
            WriteString(canvas, sbp, WorkArea(canvas)[pIdx + i + 3]);
        }
    }

    // Draw an array ( pWnd = Window No, sbp = pointer to characters, ai = an array of information )
    internal static unsafe void WriteArray(MainCanvas* canvas, int pWnd, sbyte* sbp, int[] ai)
    {
        ClearWindow(canvas, pWnd, (sbyte)32);                                   // Clear
        // Uses the same layout as the work-area overload, but read from a managed array.
        for (int i = 0; i < ai[2]; i += 1)
        {
            TextState(canvas)[TextRow] = ai[0] * i;
            TextState(canvas)[TextColumn] = ai[1] * i;
            WriteString(canvas, sbp, ai[i + 3]);
        }
    }

    // Draw an array ( pWnd = Window No, pStr = pointer to character, n = number of data, w=Y increase, v= X increase )
    internal static unsafe void WriteLines(MainCanvas* canvas, int pWnd, int pStr, int n, int w, int v)
    {
        WriteLines(canvas, pWnd, Memory(canvas), pStr, n, w, v);
    }
    // Draw lines
    internal static unsafe void WriteLines(MainCanvas* canvas, int pWnd, sbyte* sbp, int pStr, int n, int w, int v)
    {
        // The strings lie back to back, each followed by a terminator byte.
        ClearWindow(canvas, pWnd, (sbyte)32);
        for (int i = 0; i < n; i += 1)
        {
            TextState(canvas)[TextRow] = w * i;
            TextState(canvas)[TextColumn] = v * i;
            // Steps past each string and its terminator. With "ABC", a terminator, then "DE", pStr
            // moves from 0 to 4.
            pStr += WriteString(canvas, sbp, pStr) + 1;
        }
    }

    // Clear black board
    internal static unsafe void BGT_cls()
    {
        // Returns quietly when there is no main canvas. Otherwise it clears the window whose
        // handle is stored at ScreenWindowOffset.
        if (mc == null) return;
        MainCanvas* canvas = mc;
        ClearWindow(canvas, *IntField(canvas, ScreenWindowOffset));
    }

    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s, int y, int x, int fc, int bc, int len)
    {
        // ..Position and colours
        SetTextPosition(mc, y, x, fc, bc);
        // 32767 means the whole string. Any other len gives a partial write, though 0 or a len
        // past the string's end still writes all of it.
        if (len != 32767)
        {
            // Partial output
            WriteString(mc, s, 0, len);
        }
        else
        {
            // As it is
            WriteString(mc, s);
        }
    }

    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s, int y, int x, int fc, int bc)
    {
        // The shorter overloads pass -1 for each value they leave out, and SetTextPosition
        // receives it as it is.
        BGT_setString(s, y, x, fc, bc, 32767);
    }

    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s, int y, int x, int fc)
    {
        BGT_setString(s, y, x, fc, -1, 32767);
    }

    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s)
    {
        BGT_setString(s, -1, -1, -1, -1, 32767);
    }

    // Integer output
    internal static unsafe void BGT_setInteger(int n, int y, int x, int fc, int bc, int keta)
    {
        // ..Position and colours
        SetTextPosition(mc, y, x, fc, bc);
        WriteNumber(mc, n, keta);
    }

    // Integer output
    internal static void BGT_setInteger(int n, int y, int x, int fc, int bc)
    {
        // The shorter integer overloads pass -2 for keta and 0 for bc, where BGT_setString passes
        // -1.
        BGT_setInteger(n, y, x, fc, bc, -2);
    }

    internal static void BGT_setInteger(int n, int y, int x, int fc)
    {
        BGT_setInteger(n, y, x, fc, 0);
    }

    // Event check
    internal static unsafe int CheckEvents(MainCanvas* canvas)
    {
        int clan;
        // The scans run in priority order. The first two return on their first hit, so each call
        // shows at most one message and raises the refresh request.
        for (clan = 0; clan < 48; clan += 1)
        {
            if (*DiplomaticState(canvas, clan) == 1)
            {
                *DiplomaticState(canvas, clan) = 0;
                ShowClanName(canvas, clan);
                WriteMessage(canvas, 126);
                *IntField(canvas, RefreshRequestOffset) = 1;
                return 1;
            }
        }
        for (clan = 0; clan < 48; clan += 1)
        {
            if (*DiplomaticState(canvas, clan) == 3)
            {
                *DiplomaticState(canvas, clan) = 0;
                ShowClanName(canvas, clan);
                WriteMessage(canvas, 129);
                *IntField(canvas, RefreshRequestOffset) = 1;
                return 1;
            }
            else if (*DiplomaticState(canvas, clan) == 8)
            {
                *DiplomaticState(canvas, clan) = 9;
                ShowClanName(canvas, clan);
                WriteMessage(canvas, 128);
                *IntField(canvas, RefreshRequestOffset) = 1;
                return 1;
            }
        }
        // Proposals that wait for the player's answer
        for (clan = 0; clan < 48; clan += 1)
        {
            // State 5 waits for the player's input. Input mode 2 is what the else branch sets when
            // it asks, so seeing mode 2 on a later call moves the clan to 7. Mode 3 or higher
            // moves it to 4, and both reset the mode and the input flag.
            if (*DiplomaticState(canvas, clan) == 5)
            {
                if (*IntField(canvas, InputModeOffset) == 2)
                {
                    *IntField(canvas, InputModeOffset) = 0;
                    Memory(canvas)[*IntField(canvas, InputFlagOffset)] = 0;
                    *IntField(canvas, InputChangedOffset) = 1;
                    *DiplomaticState(canvas, clan) = 7;
                }
                else if (*IntField(canvas, InputModeOffset) >= 3)
                {
                    *IntField(canvas, InputModeOffset) = 0;
                    Memory(canvas)[*IntField(canvas, InputFlagOffset)] = 0;
                    *IntField(canvas, InputChangedOffset) = 1;
                    *DiplomaticState(canvas, clan) = 4;
                }
                else
                {
                    // Resolving a clan does not return, so the scan goes on. A later clan in state
                    // 5 can then be asked in the same call, because the mode was just reset to 0.
                    ShowClanName(canvas, clan);
                    WriteMessage(canvas, 127);
                    Memory(canvas)[*IntField(canvas, InputFlagOffset)] = 1;
                    *IntField(canvas, InputChangedOffset) = 1;
                    *IntField(canvas, InputModeOffset) = 2;
                    AskPlayer(canvas);
                    return 1;
                }
            }
        }
        // Returns 0 when nothing was asked or shown, including calls that only resolved answers.
        return 0;
    }
}
