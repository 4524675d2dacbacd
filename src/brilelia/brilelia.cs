using System;

internal partial class Module1
{
    // Canvas layout
    private const int MemoryOffset = 32;
    private const int WorkOffset = 98336;
    private const int TextStateOffset = 131140;
    private const int WindowTableOffset = 131144;
    private const int ButtonStateOffset = 131148;
    private const int RefreshRequestOffset = 131168;
    private const int ButtonPageOffset = 131176;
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
    private const int WndText = 18;

    private static unsafe int* IntField(MainCanvas* a, int offset)
    {
        return (int*)((byte*)a + offset);
    }

    private static unsafe sbyte* Memory(MainCanvas* a)
    {
        return (sbyte*)((byte*)a + MemoryOffset);
    }

    private static unsafe int* WorkArea(MainCanvas* a)
    {
        return IntField(a, WorkOffset);
    }

    private static unsafe int* TextState(MainCanvas* a)
    {
        return WorkArea(a) + *IntField(a, TextStateOffset);
    }

    private static unsafe int* WindowTable(MainCanvas* a)
    {
        return WorkArea(a) + *IntField(a, WindowTableOffset);
    }

    private static unsafe int* ButtonState(MainCanvas* a, int button)
    {
        return IntField(a, ButtonStateOffset) + *IntField(a, ButtonPageOffset) * 48 + 2380 + button;
    }

    private static unsafe void SetTextState(MainCanvas* a, int iY, int iX, int iFC, int iBC, int iNo)
    {
        int* state = TextState(a);
        state[TextRow] = iY;
        state[TextColumn] = iX;
        state[TextFore] = iFC;
        state[TextBack] = iBC;
        state[TextWindow] = iNo;
    }

    private static unsafe void SelectLine(MainCanvas* a, int pWnd, int iPos)
    {
        jq(a, pWnd, iPos);
        jn(a, pWnd);
        Memory(a)[pWnd + WndDirty] = 1;
        *IntField(a, WindowChangedOffset) = 1;
    }

    // Line of a window at a screen point (-1 if outside)
    internal static unsafe int it(MainCanvas* a, int iNo, int y, int x)
    {
        int line;
        int left = im(a, iNo);
        if (x < left || left + iq(a, iNo) < x)
        {
            line = -1;
        }
        else
        {
            y = y - (io(a, iNo) + Memory(a)[iNo + WndTopMargin] * getHeight() / 240);
            if (y < 0)
            {
                line = -1;
            }
            else
            {
                y = y / (ij(a, iNo) + ig(a, iNo));
                if (y >= Memory(a)[iNo + WndLines])
                    line = -1;
                else
                    line = y;
            }
        }
        return line;
    }

    // Window area check
    internal static unsafe int iu(MainCanvas* a, int p, int iFY, int iFX, int iTY, int iTX)
    {
        int top = io(a, p);
        int left = im(a, p);
        return gf(a, top, left, top + ir(a, p) - 1, left + iq(a, p) - 1, iFY, iFX, iTY, iTX);
    }

    // Draw a window
    internal static unsafe void iv(MainCanvas* a, int iNo)
    {
        sbyte* mem = Memory(a);
        int top = io(a, iNo);
        int left = im(a, iNo);
        int height = ir(a, iNo);
        int width = iq(a, iNo);
        qj((DJ_Graphics*)a, hl(a, gw(a, mem[iNo + WndBackRed]), gw(a, mem[iNo + WndBackGreen]), gw(a, mem[iNo + WndBackBlue])));
        qh((DJ_Graphics*)a, left, top, width, height);
        if (mem[iNo + WndBorder] != -1)
        {
            qj((DJ_Graphics*)a, hl(a, gw(a, mem[iNo + WndBorderRed]), gw(a, mem[iNo + WndBorderGreen]), gw(a, mem[iNo + WndBorderBlue])));
            int border = mem[iNo + WndBorder];
            qe((DJ_Graphics*)a, left + border, top + border, width - border * 2, height - border * 2);
        }
        for (int line = 0; line < mem[iNo + WndLines]; line += 1)
            iw(a, iNo, line);
    }

    // Draw one line of a window in runs of the same colours
    internal static unsafe void iw(MainCanvas* a, int pNo, int iY)
    {
        sbyte* mem = Memory(a);
        int savedBack = *IntField(a, DrawBackColorOffset);
        int lineStart = pNo + WndText + mem[pNo + WndColumns] * iY;
        int area = mem[pNo + WndLines] * mem[pNo + WndColumns];
        iY = il(a, pNo) + (ij(a, pNo) + ig(a, pNo)) * iY;
        int left = ik(a, pNo);
        int col = 0;
        while (col < mem[pNo + WndColumns])
        {
            *IntField(a, DrawForeColorOffset) = ha(a, (byte)gw(a, mem[lineStart + col + area]));
            *IntField(a, DrawBackColorOffset) = ha(a, (byte)gw(a, mem[lineStart + col + area * 2]));
            int run = 0;
            while (run + col < mem[pNo + WndColumns])
            {
                if (mem[lineStart + col + run] == 0
                    || *IntField(a, DrawBackColorOffset) != ha(a, (byte)gw(a, mem[lineStart + col + run + area * 2]))
                    || *IntField(a, DrawForeColorOffset) != ha(a, (byte)gw(a, mem[lineStart + col + run + area])) && mem[lineStart + col + run] != 32)
                    break;
                run += 1;
            }
            if (run == 0)
            {
                col += 1;
            }
            else
            {
                hs(a, iY, left + ij(a, pNo) / 2 * col, mem, lineStart + col, run);
                col += run;
            }
        }
        *IntField(a, DrawBackColorOffset) = savedBack;
    }

    // Set colours of a line part
    internal static unsafe void iy(MainCanvas* a, int iFC, int iBC, int iY, int iX, int iLen)
    {
        sbyte* mem = Memory(a);
        int wnd = TextState(a)[TextWindow];
        int columns = mem[wnd + WndColumns];
        int area = mem[wnd + WndLines] * columns;
        int pos = wnd + WndText + iY * columns + iX;
        if (iLen == 0)
            iLen = columns;
        gj(a, mem, pos + area, (sbyte)iFC, iLen);
        gj(a, mem, pos + area * 2, (sbyte)iBC, iLen);
    }

    // Character string placement
    internal static unsafe void iz(MainCanvas* a, sbyte* str, int iY, int iX, int iFC, int iBC, int iNo)
    {
        SetTextState(a, iY, iX, iFC, iBC, iNo);
        iz(a, str, 0, 0);
    }

    internal static unsafe void iz(MainCanvas* a, sbyte* str, int iY, int iX, int iFC, int iBC, int iNo, int iIdx)
    {
        SetTextState(a, iY, iX, iFC, iBC, iNo);
        iz(a, str, iIdx, 0);
    }

    internal static unsafe void iz(MainCanvas* a, sbyte* str, int iY, int iX, int iFC, int iBC, int iNo, int iIdx, int iLen)
    {
        SetTextState(a, iY, iX, iFC, iBC, iNo);
        iz(a, str, iIdx, iLen);
    }

    internal static unsafe void iz(MainCanvas* a, sbyte* str)
    {
        iz(a, str, 0, 0);
    }

    internal static unsafe void iz(MainCanvas* a, sbyte* str, int* ia)
    {
        iz(a, str, ia, 0);
    }

    // Placement from an information array (-1 keeps the current value)
    internal static unsafe void iz(MainCanvas* a, sbyte* str, int* ia, int iIdx)
    {
        for (int k = 0; k < 5; k += 1)
        {
            if (ia[iIdx + 2 + k] != -1)
                TextState(a)[k] = ia[iIdx + 2 + k];
        }
        iz(a, str, ia[iIdx], ia[iIdx + 1]);
    }

    // Placement from byte data
    internal static unsafe void iz(MainCanvas* a, sbyte* str, sbyte* sbp, int iIdx)
    {
        for (int k = 0; k < 5; k += 1)
            TextState(a)[k] = gw(a, sbp[iIdx + 3 + k]);
        iz(a, str, gw(a, sbp[iIdx]) + gw(a, sbp[iIdx + 1]) * 256, gw(a, sbp[iIdx + 2]));
    }

    internal static unsafe int iz(MainCanvas* a, sbyte* str, int iIdx)
    {
        return iz(a, str, iIdx, 0);
    }

    // Write a string at the current position, wrapping to the next line
    internal static unsafe int iz(MainCanvas* a, sbyte* str, int iIdx, int iLen)
    {
        sbyte* mem = Memory(a);
        int* state = TextState(a);
        int columns = mem[state[TextWindow] + WndColumns];
        int area = mem[state[TextWindow] + WndLines] * columns;
        int pos = state[TextWindow] + WndText + state[TextRow] * columns + state[TextColumn];
        if (iLen <= 0 || gl(a, str, iIdx) < iLen)
            iLen = gl(a, str, iIdx);
        int room = columns - state[TextColumn];
        int c = 0;
        while (c < room && c < iLen)
        {
            // Double-byte character
            if (str[iIdx + c] < 0)
                c += 1;
            c += 1;
        }
        if (c > room)
            room -= 1;
        int count = iLen < room ? iLen : room;
        state[TextColumn] += count;
        if (count == room)
        {
            state[TextColumn] = 0;
            state[TextRow] += 1;
        }
        gh(a, mem, pos, str, iIdx, count);
        gj(a, mem, pos + area, (sbyte)state[TextFore], count);
        gj(a, mem, pos + area * 2, (sbyte)state[TextBack], count);
        if (count != iLen)
            iz(a, str, iIdx + count, iLen - count);
        return iLen;
    }

    // Integer output
    internal static unsafe void ja(MainCanvas* a, int iVal, int iKeta, int iY, int iX, int iFC, int iBC, int iNo)
    {
        SetTextState(a, iY, iX, iFC, iBC, iNo);
        ja(a, iVal, iKeta);
    }

    // Window table initialization
    internal static unsafe void jb(MainCanvas* a)
    {
        *IntField(a, WindowTableOffset) = hg(a, 512);
        gj(a, WorkArea(a), *IntField(a, WindowTableOffset), 0, 512);
        ib(a);
    }

    // Open a window in a free slot
    internal static unsafe int jc(MainCanvas* a, int* ip, int iIdx)
    {
        int slot = 0;
        while (slot < 256 && WindowTable(a)[slot] != 0)
            slot += 1;
        if (slot == 256)
            return 0;
        WindowTable(a)[256 + slot] = 0;
        WindowTable(a)[slot] = ic(a, ip, iIdx);
        return WindowTable(a)[slot];
    }

    internal static unsafe int jc(MainCanvas* a, sbyte* ip, int iIdx)
    {
        int slot = 0;
        while (slot < 256 && WindowTable(a)[slot] != 0)
            slot += 1;
        if (slot == 256)
            return 0;
        WindowTable(a)[256 + slot] = 0;
        WindowTable(a)[slot] = ic(a, ip, iIdx);
        return WindowTable(a)[slot];
    }

    // Move the selection by key
    internal static unsafe int jd(MainCanvas* a, int pWnd)
    {
        int pos = jh(a, pWnd);
        if (*IntField(a, KeyUpOffset) == 1)
        {
            int previous = pos;
            pos = pos - 1;
            if (previous == 0)
                pos = Memory(a)[pWnd + WndLines] - 1;
            SelectLine(a, pWnd, pos);
        }
        if (*IntField(a, KeyDownOffset) == 1)
        {
            pos = pos + 1;
            if (pos == Memory(a)[pWnd + WndLines])
                pos = 0;
            SelectLine(a, pWnd, pos);
        }
        return pos;
    }

    // Select the line under the pointer (255 if none)
    internal static unsafe int je(MainCanvas* a, int pWnd, int iY, int iX)
    {
        if (pWnd == 0)
            return -1;
        int current = jh(a, pWnd);
        int left = ik(a, pWnd);
        int lineHeight = ij(a, pWnd);
        int width = lineHeight * Memory(a)[pWnd + WndColumns] / 2;
        for (int line = 0; line < Memory(a)[pWnd + WndLines]; line += 1)
        {
            int top = il(a, pWnd) + (lineHeight + ig(a, pWnd)) * line;
            if (top < iY && iY < top + lineHeight && left < iX && iX < left + width)
            {
                if (current != line)
                    SelectLine(a, pWnd, line);
                return line;
            }
        }
        if (current != 255)
            SelectLine(a, pWnd, 255);
        return 255;
    }

    // Close a window
    internal static unsafe int jf(MainCanvas* a, int p)
    {
        int slot = jg(a, p);
        if (slot == -1)
            return 0;
        WindowTable(a)[slot] = 0;
        hb(a, p);
        return 1;
    }

    // Slot of a window (-1 if not found)
    internal static unsafe int jg(MainCanvas* a, int p)
    {
        for (int slot = 0; slot < 256; slot += 1)
        {
            if (WindowTable(a)[slot] == p)
                return slot;
        }
        return -1;
    }

    // Cursor position of a window
    internal static unsafe int jh(MainCanvas* a, int pWnd)
    {
        if (pWnd == 0)
            return 256;
        return WindowTable(a)[256 + jg(a, pWnd)] >> 16;
    }

    internal static unsafe int ji(MainCanvas* a, int pStr, int n, int w, int v, int y, int x)
    {
        return ji(a, Memory(a), pStr, n, w, v, y, x);
    }

    // Write a string and redraw
    internal static unsafe void jk(MainCanvas* a, int pStr)
    {
        iz(a, Memory(a), pStr);
        jm(a);
    }

    // Write a string, go to the next line and redraw
    internal static unsafe void jl(MainCanvas* a, int pStr)
    {
        iz(a, Memory(a), pStr);
        TextState(a)[TextColumn] = 0;
        TextState(a)[TextRow] += 1;
        jm(a);
    }

    // Redraw all visible windows
    internal static unsafe void jm(MainCanvas* a)
    {
        for (int slot = 0; slot < 256; slot += 1)
        {
            int wnd = WindowTable(a)[slot];
            if (wnd != 0 && Memory(a)[wnd + WndVisible] == 1)
                iv(a, wnd);
        }
    }

    // Set line colours, highlighting the cursor line
    internal static unsafe void jn(MainCanvas* a, int pWnd)
    {
        int info = WindowTable(a)[256 + jg(a, pWnd)];
        int fore = info & 255;
        int back = info >> 8 & 255;
        int cursor = info >> 16;
        TextState(a)[TextWindow] = pWnd;
        for (int line = 0; line < Memory(a)[pWnd + WndLines]; line += 1)
        {
            int lineFore = fore;
            int lineBack = back;
            if (fore == back)
            {
                lineFore = ih(a, line, 0);
                lineBack = 0;
                if (lineFore == 0)
                    lineFore = ii(a, line, 0);
            }
            if (line == cursor)
                iy(a, lineBack, lineFore, line, 0, 0);
            else
                iy(a, lineFore, lineBack, line, 0, 0);
        }
    }

    // Redraw changed windows
    internal static unsafe void jo(MainCanvas* a)
    {
        for (int slot = 0; slot < 256; slot += 1)
        {
            int wnd = WindowTable(a)[slot];
            if (wnd != 0 && Memory(a)[wnd + WndDirty] == 1)
            {
                Memory(a)[wnd + WndDirty] = 0;
                iv(a, wnd);
            }
        }
    }

    // Subroutine jp
    internal static unsafe void jp(MainCanvas* a, int pWnd, int pInf, int pSTr)
    {
    }

    // Subroutine jq
    // Set Position
    internal static unsafe void jq(MainCanvas* a, int pWnd, int iPos)
    {
        int wkPos = WindowTable(a)[256 + jg(a, pWnd)];
        WindowTable(a)[256 + jg(a, pWnd)] = (wkPos & 65535) + iPos * 65536;         // Cursor Position
    }

    // Subroutine jr
    // Draw a line ( x : if -1 , use current position , if -128 Center )
    internal static unsafe void jr(MainCanvas* a, int pStr, int y, int x)
    {
        TextState(a)[TextRow] = y;
        if (x == -128)
            TextState(a)[TextColumn] = (Memory(a)[TextState(a)[TextWindow] + WndColumns] - gl(a, Memory(a), pStr)) / 2;     // mc_charsPerLine
        else if (x != -1)
            TextState(a)[TextColumn] = x;
        iz(a, Memory(a), pStr);
    }

    // Subroutine js
    // Draw an array
    internal static unsafe void js(MainCanvas* a, int pWnd, int pIdx)
    {
        js(a, pWnd, Memory(a), pIdx);
    }

    // Subroutine js
    // Draw an array held in the work area
    internal static unsafe void js(MainCanvas* a, int pWnd, sbyte* sbp, int pIdx)
    {
        id(a, pWnd, (sbyte)32);                                   // Clear
        for (int i = 0; i < WorkArea(a)[pIdx + 2]; i += 1)
        {
            TextState(a)[TextRow] = WorkArea(a)[pIdx] * i;
            TextState(a)[TextColumn] = WorkArea(a)[pIdx + 1] * i;
            iz(a, sbp, WorkArea(a)[pIdx + i + 3]);
        }
    }

    // Subroutine js
    // Draw an array ( pWnd = Window No, sbp = pointer to characters, ai = an array of information )
    internal static unsafe void js(MainCanvas* a, int pWnd, sbyte* sbp, int[] ai)
    {
        id(a, pWnd, (sbyte)32);                                   // Clear
        for (int i = 0; i < ai[2]; i += 1)
        {
            TextState(a)[TextRow] = ai[0] * i;
            TextState(a)[TextColumn] = ai[1] * i;
            iz(a, sbp, ai[i + 3]);
        }
    }

    // Subroutine jt
    // Draw an array ( pWnd = Window No, pStr = pointer to character, n = number of data, w=Y increase, v= X increase )
    internal static unsafe void jt(MainCanvas* a, int pWnd, int pStr, int n, int w, int v)
    {
        jt(a, pWnd, Memory(a), pStr, n, w, v);
    }
    // Function   : Draw Lines
    internal static unsafe void jt(MainCanvas* a, int pWnd, sbyte* sbp, int pStr, int n, int w, int v)
    {
        id(a, pWnd, (sbyte)32);
        for (int i = 0; i < n; i += 1)
        {
            TextState(a)[TextRow] = w * i;
            TextState(a)[TextColumn] = v * i;
            pStr += iz(a, sbp, pStr) + 1;
        }
    }

    // Subroutine BGT_cls
    // Clear black board
    internal static unsafe void BGT_cls()
    {
        if (mc == null) return;
        MainCanvas* a = mc;
        id(a, *IntField(a, ScreenWindowOffset));
    }

    // Subroutine BGT_setString
    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s, int y, int x, int fc, int bc, int len)
    {
        // ..Position and colours
        oa(mc, y, x, fc, bc);
        if (len != 32767)
        {
            // Partial output
            iz(mc, s, 0, len);
        }
        else
        {
            // As it is
            iz(mc, s);
        }
    }

    // Subroutine BGT_setString
    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s, int y, int x, int fc, int bc)
    {
        BGT_setString(s, y, x, fc, bc, 32767);
    }

    // Subroutine BGT_setString
    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s, int y, int x, int fc)
    {
        BGT_setString(s, y, x, fc, -1, 32767);
    }

    // Subroutine BGT_setString
    // Character string placement
    internal static unsafe void BGT_setString(sbyte* s)
    {
        BGT_setString(s, -1, -1, -1, -1, 32767);
    }

    // Subroutine BGT_setInteger
    // Integer output
    internal static unsafe void BGT_setInteger(int n, int y, int x, int fc, int bc, int keta)
    {
        // ..Position and colours
        oa(mc, y, x, fc, bc);
        ja(mc, n, keta);
    }

    // Subroutine BGT_setInteger
    // Integer output
    internal static void BGT_setInteger(int n, int y, int x, int fc, int bc)
    {
        BGT_setInteger(n, y, x, fc, bc, -2);
    }

    internal static void BGT_setInteger(int n, int y, int x, int fc)
    {
        BGT_setInteger(n, y, x, fc, 0);
    }

    // Subroutine jw
    // Event check
    internal static unsafe int jw(MainCanvas* a)
    {
        int b;
        for (b = 0; b < 48; b += 1)
        {
            if (*ButtonState(a, b) == 1)
            {
                *ButtonState(a, b) = 0;
                mq(a, b);
                ni(a, 126);
                *IntField(a, RefreshRequestOffset) = 1;
                return 1;
            }
        }
        for (b = 0; b < 48; b += 1)
        {
            if (*ButtonState(a, b) == 3)
            {
                *ButtonState(a, b) = 0;
                mq(a, b);
                ni(a, 129);
                *IntField(a, RefreshRequestOffset) = 1;
                return 1;
            }
            else if (*ButtonState(a, b) == 8)
            {
                *ButtonState(a, b) = 9;
                mq(a, b);
                ni(a, 128);
                *IntField(a, RefreshRequestOffset) = 1;
                return 1;
            }
        }
        // Input buttons
        for (b = 0; b < 48; b += 1)
        {
            if (*ButtonState(a, b) == 5)
            {
                if (*IntField(a, InputModeOffset) == 2)
                {
                    *IntField(a, InputModeOffset) = 0;
                    Memory(a)[*IntField(a, InputFlagOffset)] = 0;
                    *IntField(a, InputChangedOffset) = 1;
                    *ButtonState(a, b) = 7;
                }
                else if (*IntField(a, InputModeOffset) >= 3)
                {
                    *IntField(a, InputModeOffset) = 0;
                    Memory(a)[*IntField(a, InputFlagOffset)] = 0;
                    *IntField(a, InputChangedOffset) = 1;
                    *ButtonState(a, b) = 4;
                }
                else
                {
                    mq(a, b);
                    ni(a, 127);
                    Memory(a)[*IntField(a, InputFlagOffset)] = 1;
                    *IntField(a, InputChangedOffset) = 1;
                    *IntField(a, InputModeOffset) = 2;
                    nj(a);
                    return 1;
                }
            }
        }
        return 0;
    }
}
