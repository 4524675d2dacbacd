using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// The start: the canvas, the window, the frame and the player's turn.
internal partial class Module1
{
    // The handle block: msn index, Y, X, lines, columns of each window
    private static readonly int[] Windows = {
        38350, -128, -128, 6, 24,
        38351, 0, -127, 6, 5,
        38352, 0, 0, 6, 11,
        38353, 42, 0, 7, 8,
        38354, 100, -127, 1, 3,
        38355, -128, -128, 1, 10,
        38356, -128, -128, 1, 10,
        38357, -128, -128, 1, 10,
        38358, -127, 0, 1, 46,
        38359, 44, -127, 1, 11,
        38362, -128, -128, 1, 10,
        38363, -128, -128, 1, 10,
        38364, 82, -127, 1, 13,
        38365, -128, -128, 1, 10 };

    // Create the canvas: heaps, windows, messages, scenario and saved data
    internal static unsafe MainCanvas* nh(int width, int height)
    {
        MainCanvas* c = (MainCanvas*)Marshal.AllocHGlobal(sizeof(MainCanvas));
        gj(c, (sbyte*)c, 0, (sbyte)0, sizeof(MainCanvas));
        mc = c;
        ((DJ_Graphics*)c)->width = width;
        ((DJ_Graphics*)c)->height = height;
        *(int*)Memory(c) = 8;
        WorkArea(c)[0] = 2;
        jb(c);
        hv(c);
        hr(c, 0);
        int p = hn(c, "messages.txt");
        c->TUJ_msgidx = hg(c, 130);
        gy(c, WorkArea(c), c->TUJ_msgidx, Memory(c), p, 130);
        nd(c, 0);
        for (int i = 0; i < Windows.Length; i += 5)
            c->msn[Windows[i]] = lf(c, Windows[i + 1], Windows[i + 2], Windows[i + 3], Windows[i + 4], 1);
        mg(c);
        Memory(c)[c->TUJ_wColWhite + WndVisible] = 1;
        ko(c);
        nv(c);
        return c;
    }

    // The player's view: frontier levels, money and date
    internal static unsafe void nv(MainCanvas* c)
    {
        my(c, 0);
        ms(c, c->msn[38359], c->TUJ_winsel, 0);
        ms(c, c->msn[38364]);
    }

    // End of the player's turn: relations, then each computer clan's orders
    internal static unsafe void ne(MainCanvas* c)
    {
        kp(c);
        for (int clan = 0; clan < 48; clan++)
        {
            if (clan == c->TUJ_winsel || ka(c, 1, 0, clan) == 0)
                continue;
            jz(c, 0, clan);
            for (int p = 0; p < 66; p++)
            {
                if (c->aj[p * 7 + 4688] == clan && p != ls(c, clan))
                    jz(c, 1, p);
            }
        }
        c->ah = c->TUJ_winsel;
        nv(c);
        c->TUJ_NewData = 1;
    }

    // Select the province under the pointer, unless a window is there; its number, or -1
    internal static unsafe int nf(MainCanvas* c, int y, int x)
    {
        for (int slot = 0; slot < 256; slot++)
        {
            int w = WindowTable(c)[slot];
            if (w != 0 && Memory(c)[w + WndVisible] == 1 && iu(c, w, y, x, y, x) == 1)
                return -1;
        }
        int p = lq(c, y / lb(c), x / lb(c));
        if (p < 0)
            return -1;
        ka(c, 5, p, 0);
        c->msn[114822] = -1;
        ms(c, c->msn[38360], p, 8);
        return p;
    }

    // One frame: keys, soft key 1 ends the turn, events; 1 when the screen must be painted again
    internal static unsafe int nw(MainCanvas* c)
    {
        hw(c);
        if (c->aj[8415 + 7] == 1)
            ne(c);
        jw(c);
        if (c->TUJ_wbSELECT == 0 && c->aj[5] == 0 && c->TUJ_NewData == 0 && *IntField(c, InputChangedOffset) == 0)
            return 0;
        *IntField(c, InputChangedOffset) = 0;
        c->TUJ_wbSELECT = 0;
        c->aj[5] = 0;
        c->TUJ_NewData = 0;
        return 1;
    }

    // The keypad bit of a key
    internal static int nx(Keys k)
    {
        if (k >= Keys.D0 && k <= Keys.D9)
            return 1 << (k - Keys.D0);
        if (k >= Keys.NumPad0 && k <= Keys.NumPad9)
            return 1 << (k - Keys.NumPad0);
        switch (k)
        {
            case Keys.Multiply: return 1 << 10;
            case Keys.Divide: return 1 << 11;
            case Keys.Left: return 1 << 16;
            case Keys.Up: return 1 << 17;
            case Keys.Right: return 1 << 18;
            case Keys.Down: return 1 << 19;
            case Keys.Enter: return 1 << 20;
            case Keys.F1: return 1 << 21;
            case Keys.F2: return 1 << 22;
        }
        return 0;
    }

    [STAThread]
    internal static unsafe void Main()
    {
        Bitmap bitmap = new Bitmap(240, 240);
        Form form = new Form { Text = "MELDAVIA-C", ClientSize = new Size(240, 240), FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false, KeyPreview = true };
        PictureBox box = new PictureBox { Dock = DockStyle.Fill, Image = bitmap };
        form.Controls.Add(box);
        mainWindow = form;
        nh(240, 240);
        *__imp_TUW_hDC = TUW_BitmapDC(bitmap);
        wm_paint();
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            if (nw(mc) == 1)
            {
                wm_paint();
                box.Invalidate();
            }
            timer.Start();
        };
        form.KeyDown += (s, e) => { keysHeld |= nx(e.KeyCode); keysSeen |= nx(e.KeyCode); };
        form.KeyUp += (s, e) => keysHeld &= ~nx(e.KeyCode);
        box.MouseDown += (s, e) =>
        {
            if (nf(mc, e.Y, e.X) >= 0)
            {
                wm_paint();
                box.Invalidate();
            }
        };
        form.FormClosing += (s, e) => kt(mc);
        timer.Start();
        Application.Run(form);
    }
}
