/*
 * Lays the whole game over one 460000-byte block: ints and bytes span all of it, and the named
 * fields read the same memory at fixed byte offsets. The first 32 bytes double as the DJ_Graphics
 * header, which the code reaches by casting the canvas pointer.
 */
using System.Runtime.InteropServices;

// The whole state of the game at the byte offsets that the code reaches it by; names that share bytes overlap.
[StructLayout(LayoutKind.Explicit, Size = 460000)]
internal unsafe struct MainCanvas
{
    [FieldOffset(0)] internal fixed int ints[115000];
    [FieldOffset(0)] internal fixed sbyte bytes[460000];
    [FieldOffset(32)] internal fixed sbyte heap[98304];
    [FieldOffset(98336)] internal fixed int workArea[8195];
    [FieldOffset(131140)] internal int textState;
    /// <summary>
    /// data[k] sits at byte 131148 + 4k, so turnClan is data[7] and windowsChanged is data[5552].
    /// </summary>
    [FieldOffset(131148)] internal fixed int data[64747];
    [FieldOffset(131176)] internal int turnClan;
    [FieldOffset(153356)] internal int windowsChanged;
    // Window handles: ints[38350..38365]
    [FieldOffset(153408)] internal int provinceWindow;
    [FieldOffset(153436)] internal int moneyWindow;
    [FieldOffset(153420)] internal int hMAX_TEIZEI;
    [FieldOffset(153424)] internal int hTYPE_SEL;
    [FieldOffset(153428)] internal int hAI_TURIKANE;
    [FieldOffset(153432)] internal int messageLine;
    [FieldOffset(153448)] internal int haltWindow;
    [FieldOffset(153452)] internal int emblemWindow;
    [FieldOffset(153456)] internal int dateWindow;
    [FieldOffset(153460)] internal int battleTitleWindow;
    // Named scalars after data
    [FieldOffset(390140)] internal int T;
    [FieldOffset(390144)] internal int initNow;
    [FieldOffset(390148)] internal int newData;
    [FieldOffset(390152)] internal int bAUTO_ZOKUSEI;
    [FieldOffset(390156)] internal int battleTitleMin;
    [FieldOffset(390160)] internal int playerClan;
    [FieldOffset(390164)] internal int winmo;
    [FieldOffset(390168)] internal int winmomo;
    [FieldOffset(390172)] internal int winmomomo;
    [FieldOffset(390176)] internal int messagePos;
    [FieldOffset(390180)] internal int messageNum;
    [FieldOffset(390184)] internal int pro_x;
    [FieldOffset(390188)] internal int pro_y;
    [FieldOffset(390192)] internal int pjpo;
    [FieldOffset(390196)] internal int messageIndex;
    [FieldOffset(390200)] internal fixed int sys[128];
    /// <summary>
    /// 128 unit records of 19 bytes, then 4 bytes per unit from 2432, 48 clan bytes from 2944 and
    /// 66 eight-byte province names from 2992, which fills the 3520.
    /// </summary>
    [FieldOffset(399352)] internal fixed sbyte units[3520];
    [FieldOffset(402873)] internal fixed sbyte dataWork[39116];
    [FieldOffset(441989)] internal fixed sbyte windowParameters[15];
    /// <summary>
    /// One list per province, 129 shorts each: [p*129] is the count and up to 128 unit numbers
    /// follow.
    /// </summary>
    [FieldOffset(442260)] internal fixed short marchLists[8514];
}

// DoJa's Graphics: the header of the canvas.
[StructLayout(LayoutKind.Explicit, Size = 32)]
internal struct DJ_Graphics
{
    [FieldOffset(0)] internal int colour;
    [FieldOffset(4)] internal int font;
    [FieldOffset(12)] internal int hdc;
    [FieldOffset(16)] internal int prog;
    [FieldOffset(20)] internal int width;
    [FieldOffset(24)] internal int height;
}

// DoJa's Font.
internal struct TUJ_Font
{
    internal int handle;
    internal int height;
}

// A Java byte[]: its data first.
internal unsafe struct TUJ_byte_a
{
    internal sbyte* data;
}

internal static class TUS
{
    /// <summary>
    /// Sets the first count elements; a count above the array's length throws
    /// IndexOutOfRangeException.
    /// </summary>
    internal static void memset(int[] a, int value, int count)
    {
        for (int i = 0; i < count; i++)
            a[i] = value;
    }
}
