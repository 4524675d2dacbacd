internal partial class Module1 {
    
    /// <summary>
    /// Forwards to SendMessageA and returns its result unchanged.
    /// </summary>
    internal static unsafe int SendMessage(HWND__* hWnd,uint Msg,uint wParam,int lParam) {
        return SendMessageA(hWnd, Msg, wParam, lParam);
    }
    
    /// <summary>
    /// Forwards to MessageBoxA; as with that API, the result is the id of the button the user
    /// chose, or 0 on failure.
    /// </summary>
    internal static unsafe int MessageBox(HWND__* hWnd,
    sbyte* lpText,
    sbyte* lpCaption,
    uint uType) {
        int g;
        g = MessageBoxA(hWnd, lpText, lpCaption, uType);
        return g;
    }
    
    internal static unsafe void wm_paint() {
        // Both pointers address ints inside the block at mc. Offset 16 takes the current device
        // context on every paint, while offset 12 is set only while it is still zero, so it keeps
        // the first nonzero value seen.
        int* prog = (int*)((byte*)mc + 16);
        int* hdc = (int*)((byte*)mc + 12);
        *prog = *(int*)__imp_TUW_hDC;
        if (*hdc == 0) {
            *hdc = *prog;
        }
        MainCanvas* canvas = mc;
        // Paints using the same block, read as its leading DJ_Graphics.
        paint(canvas, *(DJ_Graphics*)canvas);
    }
    
    /// <summary>
    /// Expands an 8-bit colour into a Win32 COLORREF (0x00BBGGRR). Bits 2-4 scaled from 0..7 to
    /// 0..255 go in the low byte, bits 5-7 go in the second byte, and bits 0-1 scaled from 0..3 go
    /// in the third. For example, 0x1C (only bits 2-4 set) gives 0x0000FF, and 0xFF gives 0xFFFFFF.
    /// </summary>
    internal static unsafe uint ByteColourRef(MainCanvas* canvas,byte colour) {
        uint t = 0;
        t = (uint)(byte)(((colour >> 2) & 7) * 255 / 7) | (uint)(byte)((colour >>
        5) * 255 / 7) << 8 | (uint)(byte)((colour & 3) * 255 / 3) << 16;
        return t;
    }
    
    /// <summary>
    /// Each call creates a new GDI brush from ColourRef's packing. This method does not delete it,
    /// so the caller is left holding the brush.
    /// </summary>
    internal static unsafe HBRUSH__* ColourBrush(MainCanvas* canvas,byte colour) {
        return CreateSolidBrush(ColourRef(canvas, colour));
    }
    
    internal static unsafe int Abs(MainCanvas* canvas,int n) {
        int t = 0;
        if (n >= 0) {
            t = n;
        } else {
            // In an unchecked context, int.MinValue negates back to itself and stays negative.
            t = -n;
        }
        return t;
    }
    
    internal static unsafe int IsNonZero(MainCanvas* canvas,int value) {
        int t = 0;
        if (value == 0) {
            t = 0;
        } else {
            t = 1;
        }
        return t;
    }
    
    /// <summary>
    /// Uses the same packing as ByteColourRef but takes an int. Bits above bit 7 are not masked and
    /// feed the second-byte term before its byte cast.
    /// </summary>
    internal static unsafe uint ColourRef(MainCanvas* canvas,int colour) {
        uint t = 0;
        t = (uint)(byte)(((colour >> 2) & 7) * 255 / 7) | (uint)(byte)((colour >>
        5) * 255 / 7) << 8 | (uint)(byte)((colour & 3) * 255 / 3) << 16;
        return t;
    }
    
    /// <summary>
    /// Counts decimal digits only up to five: anything above 99999 still gives 5, and zero or
    /// negative values give 1. For example, 1000 gives 4.
    /// </summary>
    internal static unsafe int DigitCount(MainCanvas* canvas,int value) {
        int t = 0;
        if (value > 9999) {
            t = 5;
        } else if (value > 999) {
            t = 4;
        } else if (value > 99) {
            t = 3;
        } else if (value > 9) {
            t = 2;
        } else {
            t = 1;
        }
        return t;
    }
    
    /// <summary>
    /// The first rectangle spans iFY1..iTY1 and iFX1..iTX1, and the second spans iFY2..iTY2 and
    /// iFX2..iTX2, all inclusive. The result is 0 when one rectangle lies wholly before the other
    /// on either axis, and 1 otherwise. Because the comparisons are strict, shared edges count as
    /// overlap: an end of 10 against a start of 10 overlaps.
    /// </summary>
    internal static unsafe int RectsOverlap(MainCanvas* canvas,
    int iFY1,
    int iFX1,
    int iTY1,
    int iTX1,
    int iFY2,
    int iFX2,
    int iTY2,
    int iTX2) {
        int t = 0;
        if (iTY1 < iFY2) {
            t = 0;
        } else if (iTX1 < iFX2) {
            t = 0;
        } else if (iTY2 < iFY1) {
            t = 0;
        } else if (iTX2 < iFX1) {
            t = 0;
        } else {
            t = 1;
        }
        return t;
    }
    
    /// <summary>
    /// Writes iVal right-aligned into a field iKeta bytes wide, padded on the left with sb and
    /// nul-terminated at sbp[iKeta], so the buffer needs iKeta+1 bytes. When iKeta is 0, the width
    /// is the digit count plus one for a minus sign. With -42 and width 0, the width becomes 3 and
    /// the output is "-42". With 0, width 4 and a space pad, the output is "   0". Digits that do
    /// not fit the width are lost.
    /// </summary>
    internal static unsafe sbyte* NumberText(MainCanvas* canvas,
    sbyte* sbp,
    int iVal,
    int iKeta,
    sbyte sb) {
        int iIdx = 0;
        int negative = 0;
        if (iVal < 0) {
            iVal = -iVal;
            negative = 1;
        }
        if (iKeta == 0) {
            iKeta = DigitCount(canvas, iVal) + negative;
        }
        sbp[iKeta] = 0;
        // The last position is preset to '0' so that a zero value still shows a digit.
        sbp[iKeta - 1] = 48;
        iIdx = iVal;
        while (iKeta-- > 0) {
            if (iIdx == 0) {
                if (negative == 1) {
                    sbp[iKeta] = 45;
                    negative = 0;
                } else if (iVal == 0) {
                    iVal = -1;
                } else {
                    sbp[iKeta] = sb;
                }
            } else {
                sbp[iKeta] = (sbyte)((iIdx % 10) + 48);
            }
            iIdx = iIdx / 10;
        }
        return sbp;
    }
    
    /// <summary>
    /// Copies count bytes forward, one at a time, and returns the destination base pointer. A count
    /// of zero or less copies nothing.
    /// </summary>
    internal static unsafe sbyte* CopyBytes(MainCanvas* canvas,
    sbyte* sbpDest,
    int iDest,
    sbyte* sbpSrc,
    int iSrc,
    int count) {
        while (count-- > 0) {
            sbpDest[iDest] = sbpSrc[iSrc];
            ++iDest;
            ++iSrc;
        }
        return sbpDest;
    }
    
    internal static unsafe sbyte* CopyBytes(MainCanvas* canvas,
    sbyte* sbpDest,
    int iDest,
    TUJ_byte_a* sbpSrc,
    int iSrc,
    int count) {
        // Treats the first pointer-sized field of the TUJ_byte_a as its byte data pointer.
        return CopyBytes(canvas, sbpDest, iDest, *(sbyte**)sbpSrc, iSrc, count);
    }
    
    /// <summary>
    /// pDest and pSrc are int indices into the work area at WorkOffset, not pointers. Returns the
    /// index just past the last int written.
    /// </summary>
    internal static unsafe int CopyInts(MainCanvas* canvas,
    int pDest,
    int pSrc,
    int count) {
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        while (count-- > 0) {
            workArea[pDest] = workArea[pSrc];
            ++pDest;
            ++pSrc;
        }
        return pDest;
    }
    
    /// <summary>
    /// Sets count bytes from sbpDest[iDest] onward and returns the base pointer.
    /// </summary>
    internal static unsafe sbyte* Fill(MainCanvas* canvas,
    sbyte* sbpDest,
    int iDest,
    sbyte c,
    int count) {
        while (count-- > 0) {
            sbpDest[iDest] = c;
            ++iDest;
        }
        return sbpDest;
    }
    
    /// <summary>
    /// Fills work-area ints dest..dest+count-1, writing from the highest index down. For example,
    /// dest 10 with count 3 writes 12, 11, then 10. Returns dest.
    /// </summary>
    internal static unsafe int Fill(MainCanvas* canvas,int dest,int c,int count) {
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        while (count-- > 0) {
            workArea[dest + count] = c;
        }
        return dest;
    }
    
    internal static unsafe int* Fill(MainCanvas* canvas,
    int* sdwpDest,
    int iDest,
    int c,
    int count) {
        while (count-- > 0) {
            sdwpDest[iDest] = c;
            ++iDest;
        }
        return sdwpDest;
    }
    
    /// <summary>
    /// Opens an existing file (OPEN_EXISTING, 3) unless access is exactly GENERIC_WRITE
    /// (0x40000000), in which case CREATE_ALWAYS (2) creates or truncates it. Share mode is 0 and
    /// the attributes are FILE_ATTRIBUTE_NORMAL. A nonzero pos seeks from the file start. Failure
    /// shows only in the returned handle value.
    /// </summary>
    internal static unsafe void* OpenFile(MainCanvas* canvas,
    sbyte* name,
    uint access,
    int pos) {
        void* handle = null;
        uint creation = 0;
        creation = 3;
        if (access == 1073741824) {
            creation = 2;
        }
        handle = CreateFileA(name, access, 0, null, creation, 128, null);
        if (pos != 0) {
            SetFilePointer(handle, pos, null, 0);
        }
        return handle;
    }
    
    internal static unsafe int StringLength(MainCanvas* canvas,sbyte* sp) {
        return lstrlenA(sp);
    }
    
    internal static unsafe int StringLength(MainCanvas* canvas,
    sbyte* sbp,
    int iIdx) {
        return lstrlenA(sbp + iIdx);
    }
    
    /// <summary>
    /// Copies string2 into string1, including its nul. Returns a pointer just past the copied nul,
    /// not the start of the destination.
    /// </summary>
    internal static unsafe sbyte* CopyString(MainCanvas* canvas,
    sbyte* string1,
    sbyte* string2) {
        do {
            *string1 = *string2;
            ++string2;
        } while (*string1++ != 0);
        return string1;
    }
    
    /// <summary>
    /// Copies bytes until a nul has been copied or count bytes are done. If the count runs out
    /// first, no terminator is written. A count of 0 or less does not limit the copy, because
    /// --count reaches zero only after wrapping. Returns a pointer just past the last byte written.
    /// </summary>
    internal static unsafe sbyte* CopyStringUpTo(MainCanvas* canvas,
    sbyte* string1,
    sbyte* string2,
    int count) {
        do {
            *string1 = *string2;
            ++string2;
            sbyte sw = 0;
            sw = *string1++;
            if (sw == 0) {
                break;
            }
        } while (--count != 0);
        return string1;
    }
    
    internal static unsafe sbyte* CopyStringPart(MainCanvas* canvas,
    sbyte* string1,
    sbyte* string2,
    int count) {
        CopyStringUpTo(canvas, string1, string2, count);
        // Always terminates at string1[count], so the destination needs count+1 bytes, whether or
        // not the source was shorter.
        string1[count] = 0;
        return string1;
    }
    
    internal static unsafe int RandomNumber(MainCanvas* canvas) {
        // Same as RandomNumber(canvas, 256), giving 0..255.
        return RandomNumber(canvas, 256);
    }
    
    /// <summary>
    /// A deterministic generator whose two counters live at fixed offsets in the canvas. seed1 runs
    /// from 1 to 4095 and advances on every call. When it leaves that range it restarts at 1 and
    /// seed2 advances, wrapping within 1..1048575. The constant exceeds seed2's maximum, so value
    /// stays positive and the result is in 0..n-1. An n of 0 throws DivideByZeroException.
    /// </summary>
    internal static unsafe int RandomNumber(MainCanvas* canvas,int n) {
        int* seed1 = (int*)((byte*)canvas + 164784);
        int* seed2 = (int*)((byte*)canvas + 164780);
        if (*seed1 < 1 || *seed1 > 4095) {
            *seed1 = 1;
            *seed2 = *seed2 + 1;
        }
        if (*seed2 < 1 || *seed2 > 1048575) {
            *seed2 = 1;
        }
        int value = 0;
        value = 1561650090;
        value -= *seed2;
        value /= *seed1;
        *seed1 = *seed1 + 1;
        return value % n;
    }
    
    /// <summary>
    /// Stores sdw little-endian. For example, 0x01020304 becomes bytes 04 03 02 01. GetInt reverses
    /// this.
    /// </summary>
    internal static unsafe void PutInt(MainCanvas* canvas,
    sbyte* sbp,
    int iIdx,
    int sdw) {
        sbp[iIdx] = (sbyte)(sdw & 255);
        sdw >>= 8;
        sbp[iIdx + 1] = (sbyte)(sdw & 255);
        sdw >>= 8;
        sbp[iIdx + 2] = (sbyte)(sdw & 255);
        sdw >>= 8;
        sbp[iIdx + 3] = (sbyte)sdw;
    }
    
    /// <summary>
    /// Floor square root found by counting up, so the cost grows with the root. For i = 10, the
    /// loop stops at 4 (16 &gt; 10) and returns 3. A negative i returns -1.
    /// </summary>
    internal static unsafe int IntSqrt(MainCanvas* canvas,int i) {
        int root = 0;
        while (root * root <= i) {
            ++root;
        }
        return root - 1;
    }
    
    /// <summary>
    /// Same counting search with a ulong square. A negative l returns 0 - 1, which as a uint is
    /// uint.MaxValue.
    /// </summary>
    internal static unsafe uint LongSqrt(MainCanvas* canvas,long l) {
        uint root = 0;
        while ((long)((ulong)root * root) <= l) {
            ++root;
        }
        return root - 1;
    }
    
    /// <summary>
    /// Stores each int as two little-endian bytes, keeping only its low 16 bits. sbp needs iIdx +
    /// 2*iSize bytes.
    /// </summary>
    internal static unsafe void IntsToBytes(MainCanvas* canvas,
    sbyte* sbp,
    int iIdx,
    int* ip,
    int iSize) {
        int i = 0;
        for (; i < iSize; ++i) {
            sbp[iIdx + i * 2] = (sbyte)((uint)ip[i] & 255);
            sbp[iIdx + i * 2 + 1] = (sbyte)((uint)ip[i] >>
            8);
        }
    }
    
    internal static unsafe void IntsToBytes(MainCanvas* canvas,
    sbyte* sbp,
    int* ip,
    int iSize) {
        IntsToBytes(canvas, sbp, 0, ip, iSize);
    }
    
    internal static unsafe void BytesToInts(MainCanvas* canvas,
    int* ip,
    sbyte* sbp,
    int iIdx,
    int iSize) {
        int i = 0;
        for (; i < iSize; ++i) {
            // The low byte is read unsigned and the high byte signed, so each pair round-trips a
            // 16-bit signed value. For example, FF FF gives 255 + (-1)*256 = -1.
            ip[i] = UnsignedByte(canvas, sbp[iIdx + i * 2]) + sbp[iIdx + i * 2 + 1] * 256;
        }
    }
    
    internal static unsafe void BytesToInts(MainCanvas* canvas,
    int* ip,
    sbyte* sbp,
    int iSize) {
        BytesToInts(canvas, ip, sbp, 0, iSize);
    }
    
    internal static unsafe int GetInt(MainCanvas* canvas,
    sbyte* sbp,
    int iIdx) {
        uint value = 0;
        // When the top byte is 128 or more, the int sum wraps in unchecked arithmetic, and the
        // result is the same bit pattern as a negative int.
        value = (uint)(UnsignedByte(canvas, sbp[iIdx]) + UnsignedByte(canvas, sbp[iIdx + 1]) * 256 + UnsignedByte(canvas, sbp[iIdx + 2]) * 65536 + UnsignedByte(canvas, sbp[iIdx + 3]) * 16777216);
        return (int)value;
    }
    
    internal static unsafe int UnsignedByte(MainCanvas* canvas,sbyte sb) {
        int t = 0;
        if (sb < 0) {
            // Maps -128..-1 to 128..255; for example, -1 becomes 255.
            t = sb + 256;
        } else {
            t = sb;
        }
        return t;
    }
    
    /// <summary>
    /// Reads an unsigned run of ASCII digits starting at idx. The first loop finds where the run
    /// ends, and the second adds digits from right to left with a growing power of ten. For "12a",
    /// it returns 12. If no digit is present, it returns 0. A sign is never read, and very long
    /// runs wrap.
    /// </summary>
    internal static unsafe int ParseNumber(MainCanvas* canvas,sbyte* @string,int idx) {
        int iIdx = 0;
        int iVal = 0;
        iIdx = idx;
        int iMul = 1;
        while (@string[iIdx] >= 48 && @string[iIdx] <= 57) {
            ++iIdx;
        }
        while (--iIdx >= idx) {
            iVal += (@string[iIdx] - 48) * iMul;
            iMul *= 10;
        }
        return iVal;
    }
    
    /// <summary>
    /// Records the start offset of each of iMsg consecutive nul-terminated strings. The first byte
    /// of each string is skipped before the scan for its nul. An empty string (two nuls in a row)
    /// ends the list early: the offset of that empty string is written to the next slot and nothing
    /// more is indexed. For "ab\0c\0\0" with iMsg 5, the entries are 0, 3 and 5.
    /// </summary>
    internal static unsafe void IndexMessages(MainCanvas* canvas,
    int* ipIdx,
    int iIdx,
    sbyte* ipDat,
    int iDat,
    int iMsg) {
        while (iMsg-- > 0) {
            ipIdx[iIdx++] = iDat;
            ++iDat;
            while (ipDat[iDat++] != 0) {
            }
            if (ipDat[iDat] == 0 && iMsg > 0) {
                ipIdx[iIdx] = iDat;
                break;
            }
        }
    }
    
    /// <summary>
    /// Replaces the first cDelimit at or after iIndex with a nul and returns the index just past
    /// it. Returns 0 if the string's nul comes first. A cDelimit of 0 never matches, because the
    /// loop stops at the nul.
    /// </summary>
    internal static unsafe int NextToken(MainCanvas* canvas,
    sbyte* strToken,
    int iIndex,
    sbyte cDelimit) {
        sbyte sb = 0;
        int t = 0;
        while ((sb = strToken[iIndex++]) != 0) {
            if (strToken[iIndex - 1] == cDelimit) {
                strToken[iIndex - 1] = 0;
                t = iIndex;
                break;
            }
        }
        return t;
    }
    
    internal static unsafe int NextToken(MainCanvas* canvas,
    TUJ_byte_a* strToken,
    int iIndex,
    sbyte cDelimit) {
        return NextToken(canvas, *(sbyte**)strToken, iIndex, cDelimit);
    }
    
    /// <summary>
    /// Splits at the first byte found in strDelimit, as the single-character overload does. If no
    /// delimiter appears, the result is the index of the terminating nul rather than 0. For "ab"
    /// from 0, that is 2. It is 0 only when the scan starts on a nul.
    /// </summary>
    internal static unsafe int NextToken(MainCanvas* canvas,
    sbyte* strToken,
    int iIndex,
    sbyte* strDelimit) {
        int j = 0;
        sbyte sb = 0;
        int iRes = 0;
        while ((sb = strToken[iIndex++]) != 0) {
            for (j = 0; strDelimit[j] != 0; ++j) {
                if (strToken[iIndex - 1] == strDelimit[j]) {
                    strToken[iIndex - 1] = 0;
                    return iIndex;
                }
            }
            iRes = iIndex;
        }
        return iRes;
    }
    
    internal static unsafe int ByteColourRgb(MainCanvas* canvas,byte colour) {
        // Packs the same 8-bit colour as a 0xRRGGBB-style int. Bits 5-7 go in the high byte, bits
        // 2-4 in the middle byte, and bits 0-1 in the low byte, each scaled to 0..255.
        return (colour >> 5) * 255 / 7 * 65536 + ((colour >> 2) & 7) * 255 / 7 * 256 + (colour & 3) * 255 / 3;
    }
    
    /// <summary>
    /// The int at heap offset 0 marks the end of a table of 8-byte entries that starts at offset 8.
    /// Each entry holds a block's first and last byte offsets, inclusive. For example, an entry
    /// (100, 149) gives 50 for ptr 100. Returns 0 if no entry starts at ptr.
    /// </summary>
    internal static unsafe int ByteBlockSize(MainCanvas* canvas,int ptr) {
        int iIdx = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        iIdx = 8;
        while (iIdx < GetInt(canvas,
        heap, 0)) {
            if (GetInt(canvas,
            heap, iIdx) == ptr) {
                return GetInt(canvas, heap, iIdx + 4) - ptr + 1;
            }
            iIdx += 8;
        }
        return 0;
    }
    
    /// <summary>
    /// The same lookup for the int work area: workArea[0] ends a table of (first, last) index pairs
    /// that starts at index 2.
    /// </summary>
    internal static unsafe int IntBlockSize(MainCanvas* canvas,int ptr) {
        int iIdx = 0;
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        iIdx = 2;
        while (iIdx < workArea[0]) {
            if (workArea[iIdx] == ptr) {
                return workArea[iIdx + 1] - workArea[iIdx] + 1;
            }
            iIdx += 2;
        }
        return 0;
    }
    
    /// <summary>
    /// Returns the work-area index of a new zeroed block of n ints. When b is 0, it holds each
    /// value's descending rank: the largest gets 0, and tied values share a rank, with the next
    /// distinct value skipping ahead by the tie count. For values [5,9,5,1], the ranks are
    /// [1,0,1,3]. For any other b, the block stays all zeros.
    /// </summary>
    internal static unsafe int Ranks(MainCanvas* canvas,
    int p,
    int n,
    int b) {
        int i = 0;
        int iVal = 0;
        int j = 0;
        int sw = 0;
        int k = 0;
        int l = 0;
        int iIdx = 0;
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        iIdx = AllocInts(canvas, n);
        Fill(canvas, iIdx, 0, n);
        if (b == 0) {
            // sw holds the last value ranked, so each pass picks the largest value strictly below
            // it.
            sw = int.MaxValue;
            i = 0;
            while (i < n) {
                iVal = int.MinValue;
                j = 0;
                for (; j < n; ++j) {
                    if (sw > workArea[p + j] && (iVal < workArea[p + j])) {
                        iVal = workArea[p + j];
                    }
                }
                sw = iVal;
                k = 0;
                l = 0;
                for (; l < n; ++l) {
                    if (iVal == workArea[p + l]) {
                        workArea[iIdx + l] = i;
                        ++k;
                    }
                }
                i += k;
            }
        }
        return iIdx;
    }
    
    /// <summary>
    /// Inverts a rank list. For rank 0 upward, it appends every position holding that rank, with
    /// ties in index order. The ranks [1,0,1,3] give the order [1,0,2,3]. Ranks produced by Ranks
    /// are all below n, so each position appears exactly once.
    /// </summary>
    internal static unsafe int RankOrder(MainCanvas* canvas,int p,int n) {
        int order = 0;
        int i = 0;
        int j = 0;
        int k = 0;
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        order = AllocInts(canvas, n);
        j = 0;
        for (i = 0; i < n; ++i) {
            for (k = 0; k < n; ++k) {
                if (workArea[p + k] == i) {
                    workArea[order + j] = k;
                    ++j;
                }
            }
        }
        return order;
    }
    
    internal static unsafe int RgbToColourRef(MainCanvas* canvas,int clr) {
        int t = 0;
        // Moves the high byte to the middle, the middle to the low and the low to the high. For
        // example, 0x123456 becomes 0x561234.
        t = (clr / 65536 * 256 + (clr & 0xff00) / 256 + (clr & 255) *
        65536);
        return t;
    }
    
    internal static unsafe int ColourRefOf(MainCanvas* canvas,int red,int green,int blue) {
        // No masking is done, so a component above 255 spills into the next byte.
        return red + green * 256 + blue * 65536;
    }
    
    internal static unsafe void ClearScreen(MainCanvas* canvas) {
        // Fills the whole drawing area with the stored background colour, after first converting
        // it with RgbToColourRef.
        setColor((DJ_Graphics*)canvas, RgbToColourRef(canvas,
        *(int*)((byte*)canvas + DrawBackColorOffset)));
        fillRect((DJ_Graphics*)canvas, 0, 0, getWidth(),
        getHeight());
    }
    
    internal static unsafe int PackRgb(MainCanvas* canvas,int r,int g,int b) {
        // r goes in the second byte, g in the third and b in the low byte. For example, (1,2,3)
        // gives 0x020103.
        return r * 256 + g * 65536 + b;
    }
    
    internal static unsafe void MakeFonts(MainCanvas* canvas,int font) {
        // Fills three font slots spaced 8 bytes apart, then selects one of them through UseFont.
        getFont((TUJ_Font*)((byte*)canvas + 131116), 273);
        getFont((TUJ_Font*)((byte*)canvas + 131124), 274);
        getFont((TUJ_Font*)((byte*)canvas + 131132), 275);
        UseFont(canvas, font);
    }
    
    internal static unsafe int ReadClock(MainCanvas* canvas) {
        return 0;
    }
    
    internal static unsafe void LoadScratchpad(MainCanvas* canvas,sbyte* sbp) {
        // LoadScratchpad and SaveScratchpad differ only in the size passed to Scratchpad; the load
        // passes 0.
        Scratchpad(canvas, sbp, 0);
    }
    
    /// <summary>
    /// Fills 19 key mask entries. Entries 0-3 and 5 depend on whether the int at offset 164804 is
    /// zero. Entries 9-18 are the single bits 1 through 512, in order.
    /// </summary>
    internal static unsafe void SetKeyMasks(MainCanvas* canvas) {
        int* keyMask = (int*)((byte*)canvas + 164884);
        keyMask[4] = 1048576;
        keyMask[6] = 1024;
        keyMask[7] = 2097152;
        keyMask[8] = 4194304;
        if (*(int*)((byte*)canvas + 164804) == 0) {
            keyMask[0] = 131086;
            keyMask[1] = 525216;
            keyMask[2] = 65682;
            keyMask[3] = 262728;
            keyMask[5] = 2097153;
        } else {
            keyMask[0] = 131072;
            keyMask[1] = 524288;
            keyMask[2] = 65536;
            keyMask[3] = 262144;
            keyMask[5] = 2097152;
        }
        keyMask[9] = 1;
        keyMask[10] = 2;
        keyMask[11] = 4;
        keyMask[12] = 8;
        keyMask[13] = 16;
        keyMask[14] = 32;
        keyMask[15] = 64;
        keyMask[16] = 128;
        keyMask[17] = 256;
        keyMask[18] = 512;
    }
    
    /// <summary>
    /// For each of the 19 keys, data[8434+i] is tested against the keypad state and data[8415+i]
    /// keeps a signed counter. While a key is held, the counter is forced to at least 1 and rises
    /// to 127. Once released, it drops to 0, then counts down to -128. For example, a counter of 5
    /// reads 0 on the first poll after release, and -3 reads 1 on the first poll of a press.
    /// </summary>
    internal static unsafe void ReadKeys(MainCanvas* canvas) {
        int iIdx = 0;
        int sdw = 0;
        int* data = (int*)((byte*)canvas + DataOffset);
        sdw = getKeypadState(canvas);
        for (iIdx = 0; iIdx < 19; ++iIdx) {
            if ((sdw &
            data[iIdx + 8434]) == 0) {
                if (data[iIdx + 8415] != -128) {
                    --data[iIdx + 8415];
                }
                if (data[iIdx + 8415] > 0) {
                    data[iIdx + 8415] = 0;
                }
            } else {
                if (data[iIdx + 8415] != 127) {
                    ++data[iIdx + 8415];
                }
                if (data[iIdx + 8415] <
                1) {
                    data[iIdx + 8415] = 1;
                }
            }
        }
    }
    
    internal static unsafe void SaveScratchpad(MainCanvas* canvas,sbyte* sbp,int iSize) {
        Scratchpad(canvas, sbp, iSize);
    }
    
    /// <summary>
    /// Must run before ClearWindow or MakeWindowRecord, which write through the index stored at
    /// TextStateOffset. Slots 0 and 1 are later reset by ClearWindow, and slot 4 holds the current
    /// window record.
    /// </summary>
    internal static unsafe void MakeTextState(MainCanvas* canvas) {
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        int* textState = (int*)((byte*)canvas + TextStateOffset);
        *textState = AllocInts(canvas, 5);
        Fill(canvas,
        workArea,
        *textState, 0, 5);
        workArea[*textState + 2] = 255;
        workArea[*textState + 3] = 0;
    }
    
    internal static unsafe int MakeWindowRecord(MainCanvas* canvas,
    int* ip,
    int iIdx) {
        int iImage = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        // The record is an 18-byte header followed by three planes, each of rows (+3) times
        // columns (+4) bytes.
        iImage = AllocBytes(canvas, ip[iIdx + 2] * ip[iIdx + 3] * 3 + 18);
        // Header bytes are signed when read back, so a value above 127, such as 200 columns, reads
        // as negative (-56).
        heap[iImage + 1] = (sbyte)ip[iIdx];
        heap[iImage + 2] = (sbyte)ip[iIdx + 1];
        heap[iImage + 3] = (sbyte)ip[iIdx + 2];
        heap[iImage + 4] = (sbyte)ip[iIdx + 3];
        heap[iImage + 5] = (sbyte)ip[iIdx + 4];
        heap[iImage + 6] = (sbyte)ip[iIdx + 5];
        heap[iImage + 7] = (sbyte)ip[iIdx + 6];
        heap[iImage + 8] = (sbyte)ip[iIdx + 7];
        // The 24-bit value is stored with its high byte at offset 9 and its low byte at offset 11.
        heap[iImage + 11] = (sbyte)(ip[iIdx + 8] & 255);
        heap[iImage + 10] = (sbyte)((ip[iIdx + 8] >> 8) & 255);
        heap[iImage + 9] = (sbyte)(ip[iIdx + 8] >> 16);
        heap[iImage + 12] = -1;
        heap[iImage + 16] = 32;
        // Clearing also makes this record the current window in the text state.
        ClearWindow(canvas,
        iImage);
        return iImage;
    }
    
    /// <summary>
    /// Copies 15 header bytes directly. The groups at offsets 9-11 and 13-15 take ip bytes in
    /// reverse order.
    /// </summary>
    internal static unsafe int MakeWindowRecord(MainCanvas* canvas,
    sbyte* ip,
    int iIdx) {
        int iImage = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        iImage = AllocBytes(canvas, ip[iIdx + 2] * ip[iIdx + 3] * 3 + 18);
        heap[iImage + 1] = ip[iIdx];
        heap[iImage + 2] = ip[iIdx + 1];
        heap[iImage + 3] = ip[iIdx + 2];
        heap[iImage + 4] = ip[iIdx + 3];
        heap[iImage + 5] = ip[iIdx + 4];
        heap[iImage + 6] = ip[iIdx + 5];
        heap[iImage + 7] = ip[iIdx + 6];
        heap[iImage + 8] = ip[iIdx + 7];
        heap[iImage + 11] = ip[iIdx + 8];
        heap[iImage + 10] = ip[iIdx + 9];
        heap[iImage + 9] = ip[iIdx + 10];
        heap[iImage + 12] = ip[iIdx + 11];
        heap[iImage + 15] = ip[iIdx + 12];
        heap[iImage + 14] = ip[iIdx + 13];
        heap[iImage + 13] = ip[iIdx + 14];
        heap[iImage + 16] = 32;
        ClearWindow(canvas,
        iImage);
        return iImage;
    }
    
    internal static unsafe void ClearWindow(MainCanvas* canvas,
    int iNo) {
        ClearWindow(canvas, iNo,
        (sbyte)0);
    }
    
    /// <summary>
    /// Fills the first plane with sb and zeros the second and third planes. For a 3x10 window, iW
    /// is 30, and the planes start at iNo+18, iNo+48 and iNo+78. The record then becomes current,
    /// and text state slots 0 and 1 are reset.
    /// </summary>
    internal static unsafe void ClearWindow(MainCanvas* canvas,
    int iNo,
    sbyte sb) {
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        int* textState = (int*)((byte*)canvas + TextStateOffset);
        int iW = heap[iNo + 3] * heap[iNo + 4];
        Fill(canvas,
        heap,
        iNo + 18, sb, iW);
        Fill(canvas,
        heap,
        iNo + 18 + iW, (sbyte)0, iW * 2);
        workArea[*textState + 4] = iNo;
        workArea[*textState] = 0;
        workArea[*textState + 1] = 0;
    }
    
    internal static unsafe void ReleaseInts(MainCanvas* canvas,int p) {
        FreeInts(canvas, p);
    }
    
    /// <summary>
    /// A negative byte 6 divides the line height. For example, -4 with height 16 gives 4. A
    /// non-negative byte is in 120ths of the screen height, so 6 on a 240-pixel screen gives 12.
    /// </summary>
    internal static unsafe int LineGap(MainCanvas* canvas,int iNo) {
        int iRes = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        iRes = heap[iNo + 6];
        if (iRes < 0) {
            iRes = LineHeight(canvas, iNo) / -iRes;
        } else {
            iRes = iRes * getHeight() / 120;
        }
        return iRes;
    }
    
    /// <summary>
    /// Reads the second plane of the current window (text state slot 4) at row iY, column iX, in
    /// row-major order with the width from byte 4. The value comes back signed.
    /// </summary>
    internal static unsafe int CellFore(MainCanvas* canvas,
    int iY,
    int iX) {
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        int iImage = workArea[*(int*)((byte*)canvas + TextStateOffset) + 4];
        int iWidth = heap[iImage + 4];
        int iPlane = heap[iImage + 3] * iWidth;
        int iPos = iImage + 18 + iY * iWidth + iX;
        int iRes = heap[iPos + iPlane];
        return iRes;
    }
    
    /// <summary>
    /// The same addressing as CellFore, but reads the third plane.
    /// </summary>
    internal static unsafe int CellBack(MainCanvas* canvas,
    int iY,
    int iX) {
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        int* workArea = (int*)((byte*)canvas + WorkOffset);
        int iImage = workArea[*(int*)((byte*)canvas + TextStateOffset) + 4];
        int iWidth = heap[iImage + 4];
        int iPlane = heap[iImage + 3] * iWidth;
        int iPos = iImage + 18 + iY * iWidth + iX;
        int iRes = heap[iPos + iPlane * 2];
        return iRes;
    }
    
    internal static unsafe int LineHeight(MainCanvas* canvas,int p) {
        int height = 0;
        int t = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        height = heap[p + 5];
        // A byte 5 of 0 means the canvas-wide default stored at offset 164788.
        if (height != 0) {
            t = height;
        } else {
            t = *(int*)((byte*)canvas + 164788);
        }
        return t;
    }
    
    internal static unsafe int TextLeft(MainCanvas* canvas,int pNo) {
        int t = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        t = WindowLeft(canvas, pNo) +
        heap[pNo + 8] * getWidth() / 240;
        return t;
    }
    
    internal static unsafe int TextTop(MainCanvas* canvas,int pNo) {
        int t = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        // Uses the same half-padding for byte 7 that WindowHeight adds in 120ths.
        t = WindowTop(canvas, pNo) +
        heap[pNo + 7] * getHeight() / 240;
        return t;
    }
    
    /// <summary>
    /// A non-negative byte 2 is in 120ths of the screen width. -127 aligns the window right and
    /// -128 centres it. Any other negative value is that many 120ths left of the right-aligned
    /// position. For example, on a width of 240 with a window 100 wide and byte -10, iW is 140 and
    /// the result is 140 - 20 = 120.
    /// </summary>
    internal static unsafe int WindowLeft(MainCanvas* canvas,int iNo) {
        int iRes = 0;
        int t = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        iRes = heap[iNo + 2];
        if (iRes >= 0) {
            t = iRes * getWidth() / 120;
        } else {
            int iW = getWidth() - WindowWidth(canvas, iNo);
            if (iRes == -127) {
                t = iW;
            } else if (iRes == -128) {
                t = iW / 2;
            } else {
                t = iW + iRes * getWidth() / 120;
            }
        }
        return t;
    }
    
    /// <summary>
    /// For byte 1, -128 centres the window and -127 puts it at the bottom. Any other negative value
    /// counts whole lines of height plus gap from the top: -2 with height 16 and gap 4 gives 40. A
    /// non-negative value is in 120ths of the screen height.
    /// </summary>
    internal static unsafe int WindowTop(MainCanvas* canvas,int iNo) {
        int iHeight = 0;
        int iA = 0;
        int iRes = 0;
        int iB = 0;
        int t = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        iA = LineHeight(canvas, iNo);
        iB = LineGap(canvas, iNo);
        iRes = heap[iNo + 1];
        iHeight = getHeight() - WindowHeight(canvas, iNo);
        if (iRes == -128) {
            t = iHeight / 2;
        } else if (iRes == -127) {
            t = iHeight;
        } else {
            if (iRes < 0) {
                iRes = (iA + iB) * -(iRes);
            } else {
                iRes = iRes * getHeight() / 120;
            }
            t = iRes;
        }
        return t;
    }
    
    internal static unsafe int WindowWidth(MainCanvas* canvas,int iNo) {
        int iRes = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        // Each cell is half a line height wide, and the product is taken before halving. For
        // example, 10 columns at height 16 plus byte 8 of 4 on a width of 240 gives 80 + 8 = 88.
        iRes = heap[iNo + 4] * LineHeight(canvas, iNo) / 2 + heap[iNo +
        8] * getWidth() / 120;
        return iRes;
    }
    
    internal static unsafe int WindowHeight(MainCanvas* canvas,int iNo) {
        int iRes = 0;
        int gap = 0;
        sbyte* heap = (sbyte*)canvas + MemoryOffset;
        gap = LineGap(canvas, iNo);
        // Rows times line height, plus byte 7 padding in 120ths, plus one gap between each pair of
        // rows. For example, 3 rows at height 16, byte 7 of 6 and gap 4 on a height of 240 give 48
        // + 12 + 8 = 68.
        iRes = heap[iNo + 3] * LineHeight(canvas, iNo) + heap[iNo + 7] * getHeight() / 120
        + gap * (heap[iNo + 3] - 1);
        return iRes;
    }
}
