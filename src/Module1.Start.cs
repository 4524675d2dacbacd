/*
 * Builds the game in unmanaged memory and runs it in a WinForms window. NewCanvas zeroes the
 * block, sets the global mc, empties both heaps, loads messages and the scenario and opens the
 * windows listed in Windows. A 100 ms timer calls Frame and repaints only when it returns 1. Key
 * events fill keysHeld and keysSeen through KeypadBit, a click selects a province, and closing the
 * form saves the game.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// The start: the canvas, the window, the frame and the player's turn.
internal partial class Module1
{
    // The handle block: ints index, Y, X, lines, columns of each window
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
    internal static unsafe MainCanvas* NewCanvas(int width, int height)
    {
        MainCanvas* canvas = (MainCanvas*)Marshal.AllocHGlobal(sizeof(MainCanvas));
        // AllocHGlobal does not zero memory, and the empty heap tables and the zero flags depend
        // on a clean block.
        Fill(canvas, (sbyte*)canvas, 0, (sbyte)0, sizeof(MainCanvas));
        // Set first: getWidth and getHeight read the size through mc, not through the canvas
        // argument.
        mc = canvas;
        ((DJ_Graphics*)canvas)->width = width;
        ((DJ_Graphics*)canvas)->height = height;
        *(int*)Memory(canvas) = 8;
        // An empty int heap table: its end is 2 ints, so AllocBlock finds no entries; the 8 bytes
        // above give the byte heap the same two-int start.
        WorkArea(canvas)[0] = 2;
        MakeWindowTable(canvas);
        SetKeyMasks(canvas);
        MakeFonts(canvas, 0);
        int p = LoadResource(canvas, "messages.txt");
        // 130 int slots, one per message; WriteMessage reads WorkArea[messageIndex + n] as the
        // offset of message n.
        canvas->messageIndex = AllocInts(canvas, 130);
        IndexMessages(canvas, WorkArea(canvas), canvas->messageIndex, Memory(canvas), p, 130);
        // Kind 0 clears the unit, capital, owner and neighbour slots, then reads every line except
        // the map lines.
        ReadScenario(canvas, 0);
        // Each row of five: the ints slot for the handle, then the four values that OpenTextWindow
        // takes.
        for (int i = 0; i < Windows.Length; i += 5)
            canvas->ints[Windows[i]] = OpenTextWindow(canvas, Windows[i + 1], Windows[i + 2], Windows[i + 3], Windows[i + 4], 1);
        OpenUnitWindows(canvas);
        Memory(canvas)[canvas->messageLine + WndVisible] = 1;
        LoadData(canvas);
        ShowPlayerView(canvas);
        return canvas;
    }

    // The player's view: frontier levels, money and date
    internal static unsafe void ShowPlayerView(MainCanvas* canvas)
    {
        FrontierLevels(canvas, 0);
        ShowWindow(canvas, canvas->ints[38359], canvas->playerClan, 0);
        ShowWindow(canvas, canvas->ints[38364]);
    }

    // End of the player's turn: relations, then each computer clan's orders
    internal static unsafe void EndTurn(MainCanvas* canvas)
    {
        // Relations grow before any orders, so each clan orders with this turn's relations.
        GrowRelations(canvas);
        for (int clan = 0; clan < 48; clan++)
        {
            // ProvinceInfo kind 1, sub 0 counts a clan's provinces; a clan with none gives no
            // orders.
            if (clan == canvas->playerClan || ProvinceInfo(canvas, 1, 0, clan) == 0)
                continue;
            // Kind 0 is called with the clan, and kind 1 with each of its provinces except the
            // capital.
            ComputerOrders(canvas, 0, clan);
            for (int p = 0; p < 66; p++)
            {
                if (canvas->data[p * 7 + 4688] == clan && p != Capital(canvas, clan))
                    ComputerOrders(canvas, 1, p);
            }
        }
        // Back to the player clan, so data[7] is the player's clan again after every computer
        // turn.
        canvas->turnClan = canvas->playerClan;
        ShowPlayerView(canvas);
        // Makes the next Frame return 1, so the turn's results are painted.
        canvas->newData = 1;
    }

    // Select the province under the pointer, unless a window is there; its number, or -1
    internal static unsafe int SelectProvinceAt(MainCanvas* canvas, int y, int x)
    {
        for (int slot = 0; slot < 256; slot++)
        {
            int w = WindowTable(canvas)[slot];
            // A visible window that covers the pointer takes the click, and no province is
            // selected.
            if (w != 0 && Memory(canvas)[w + WndVisible] == 1 && WindowOverlaps(canvas, w, y, x, y, x) == 1)
                return -1;
        }
        // Pixels become map cells by dividing by the cell size; ProvinceAt takes row first.
        int p = ProvinceAt(canvas, y / CellSize(canvas), x / CellSize(canvas));
        if (p < 0)
            return -1;
        ProvinceInfo(canvas, 5, p, 0);
        canvas->ints[114822] = -1;
        ShowWindow(canvas, canvas->ints[38360], p, 8);
        return p;
    }

    // One frame: keys, soft key 1 ends the turn, events; 1 when the screen must be painted again
    internal static unsafe int Frame(MainCanvas* canvas)
    {
        ReadKeys(canvas);
        if (canvas->data[8415 + 7] == 1)
            EndTurn(canvas);
        CheckEvents(canvas);
        // All four flags at 0 means nothing changed; otherwise they are all cleared and the caller
        // repaints.
        if (canvas->windowsChanged == 0 && canvas->data[5] == 0 && canvas->newData == 0 && *IntField(canvas, InputChangedOffset) == 0)
            return 0;
        *IntField(canvas, InputChangedOffset) = 0;
        canvas->windowsChanged = 0;
        canvas->data[5] = 0;
        canvas->newData = 0;
        return 1;
    }

    // The keypad bit of a key
    internal static int KeypadBit(Keys k)
    {
        // The top-row digits and the keypad digits give the same bits 0 to 9.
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
        // Keys with no bit give 0, so their KeyDown and KeyUp leave the key state as it is.
        return 0;
    }

    [STAThread]
    internal static unsafe void Main()
    {
        // 240 by 240 pixels, the same size that NewCanvas is given.
        Bitmap bitmap = new Bitmap(240, 240);
        Form form = new Form { Text = "MELDAVIA-C", ClientSize = new Size(240, 240), FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false, KeyPreview = true };
        PictureBox box = new PictureBox { Dock = DockStyle.Fill, Image = bitmap };
        form.Controls.Add(box);
        mainWindow = form;
        NewCanvas(240, 240);
        *__imp_TUW_hDC = TUW_BitmapDC(bitmap);
        wm_paint();
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // Stopped while it works, so no second tick can run inside this one.
            timer.Stop();
            if (Frame(mc) == 1)
            {
                wm_paint();
                box.Invalidate();
            }
            timer.Start();
        };
        // keysSeen keeps a press that is released before the next frame; getKeypadState ORs it in
        // and clears it.
        form.KeyDown += (s, e) => { keysHeld |= KeypadBit(e.KeyCode); keysSeen |= KeypadBit(e.KeyCode); };
        form.KeyUp += (s, e) => keysHeld &= ~KeypadBit(e.KeyCode);
        box.MouseDown += (s, e) =>
        {
            // SelectProvinceAt returns -1 for a window or an empty cell, and then nothing is
            // repainted.
            if (SelectProvinceAt(mc, e.Y, e.X) >= 0)
            {
                wm_paint();
                box.Invalidate();
            }
        };
        form.FormClosing += (s, e) => SaveData(mc);
        timer.Start();
        Application.Run(form);
    }
}
