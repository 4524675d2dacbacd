using System.Runtime.InteropServices;

// The whole state of the game at the byte offsets that the code reaches it by; names that share bytes overlap.
[StructLayout(LayoutKind.Explicit, Size = 460000)]
internal unsafe struct MainCanvas
{
    [FieldOffset(0)] internal fixed int msn[115000];
    [FieldOffset(0)] internal fixed sbyte ss[460000];
    [FieldOffset(32)] internal fixed sbyte TUJ_cmd_a[98304];
    [FieldOffset(32)] internal fixed sbyte TUJ_atai_a[98304];
    [FieldOffset(98336)] internal fixed int TUJ_win_a[8195];
    [FieldOffset(131140)] internal int TUJ_winmax;
    [FieldOffset(131148)] internal fixed int aj[64747];
    [FieldOffset(131148)] internal fixed int TUJ_mbr[64747];
    [FieldOffset(131148)] internal fixed int TUJ_gu_a[64747];
    [FieldOffset(131148)] internal fixed int TUJ_tech_a[64747];
    [FieldOffset(131148)] internal fixed int TUJ_hihai[64747];
    [FieldOffset(131148)] internal fixed int TUJ_access_a[64747];
    [FieldOffset(131176)] internal int ah;
    [FieldOffset(153356)] internal int TUJ_wbSELECT;
    // Window handles: msn[38350..38365]
    [FieldOffset(153408)] internal int TUJ_hBITS_ZOKUSEI;
    [FieldOffset(153436)] internal int TUJ_hFI_KOUBUN;
    [FieldOffset(153420)] internal int TUJ_hMAX_TEIZEI;
    [FieldOffset(153424)] internal int TUJ_hTYPE_SEL;
    [FieldOffset(153428)] internal int TUJ_hAI_TURIKANE;
    [FieldOffset(153432)] internal int TUJ_wColWhite;
    [FieldOffset(153448)] internal int TUJ_winhalt;
    [FieldOffset(153452)] internal int TUJ_winemblem;
    [FieldOffset(153456)] internal int TUJ_hAI_SENGUN;
    [FieldOffset(153460)] internal int TUJ_batitleno;
    // Named scalars after aj
    [FieldOffset(390140)] internal int T;
    [FieldOffset(390144)] internal int TUJ_init_now;
    [FieldOffset(390148)] internal int TUJ_NewData;
    [FieldOffset(390152)] internal int TUJ_bAUTO_ZOKUSEI;
    [FieldOffset(390156)] internal int TUJ_batitlemin;
    [FieldOffset(390160)] internal int TUJ_winsel;
    [FieldOffset(390164)] internal int TUJ_winmo;
    [FieldOffset(390168)] internal int TUJ_winmomo;
    [FieldOffset(390172)] internal int TUJ_winmomomo;
    [FieldOffset(390176)] internal int TUJ_messagepos;
    [FieldOffset(390180)] internal int TUJ_messagenum;
    [FieldOffset(390184)] internal int TUJ_pro_x;
    [FieldOffset(390188)] internal int TUJ_pro_y;
    [FieldOffset(390192)] internal int TUJ_pjpo;
    [FieldOffset(390196)] internal int TUJ_msgidx;
    [FieldOffset(390200)] internal fixed int TUJ_sys_a[128];
    [FieldOffset(399352)] internal fixed sbyte TUJ_bugun_zik[3520];
    [FieldOffset(402873)] internal fixed sbyte TUJ_datawork[39116];
    [FieldOffset(441989)] internal fixed sbyte TUJ_dspPARA[15];
    [FieldOffset(442260)] internal fixed short ak[8514];
    [FieldOffset(442260)] internal fixed short TUJ_tonari[8514];
}

// The converter's DoJa Graphics: the header of the canvas.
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

// The converter's DoJa Font.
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
    internal static void memset(int[] a, int value, int count)
    {
        for (int i = 0; i < count; i++)
            a[i] = value;
    }
}
