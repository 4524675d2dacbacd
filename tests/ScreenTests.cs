/*
 * Drives the screen code on a canvas from Kit.Start and reads the window text back through
 * Kit.Row. Nf turns map cells into points for SelectProvinceAt. Window handles come from fixed
 * entries of c->ints and stay valid, so one handle can be checked after several calls.
 */
using Xunit;

public unsafe class ScreenTests
{
    // A point of the map cell (row, column)
    static int Nf(MainCanvas* c, int row, int col)
    {
        // Each cell spans four units and the +1 lands inside it, so cell (20, 20) becomes the
        // point (81, 81), row first.
        return Module1.SelectProvinceAt(c, row * 4 + 1, col * 4 + 1);
    }

    [Fact]
    public void SelectingAProvinceFillsItsWindows()
    {
        MainCanvas* c = Kit.Start();
        Assert.Equal(0, Nf(c, 20, 20));
        int w = c->ints[38352];
        Assert.Equal(1, c->bytes[32 + w]);
        Assert.Equal("Aldric clan", Kit.Row(c, w, 0));
        Assert.Equal("Meldavia", Kit.Row(c, w, 1));
        Assert.Equal("Farm 220", Kit.Row(c, w, 2));
        Assert.Equal("Army 105", Kit.Row(c, w, 4));
        // The money window shows the clicked province's clan's gold
        Assert.Equal("Gold   200", Kit.Row(c, c->ints[38359], 0));
        Assert.Equal(1, c->bytes[32 + c->ints[38364]]);
        // Another province, of another clan: its own values
        Assert.Equal(3, Nf(c, 12, 44));
        Assert.Equal("Sarnak clan", Kit.Row(c, w, 0));
        Assert.Equal("Town  60", Kit.Row(c, w, 3));
        Assert.Equal("Gold   300", Kit.Row(c, c->ints[38359], 0));
        // Ending the turn shows the player's gold again
        Module1.EndTurn(c);
        Assert.Equal("Gold   200", Kit.Row(c, c->ints[38359], 0));
    }

    [Fact]
    public void SeaOrAWindowSelectsNothing()
    {
        MainCanvas* c = Kit.Start();
        // Cell (1, 1) is sea: -1, and the province window stays empty.
        Assert.Equal(-1, Nf(c, 1, 1));
        Assert.Equal(0, c->bytes[32 + c->ints[38352]]);
        Assert.Equal(0, Nf(c, 20, 20));
        // On the province window, over Lelia's cells
        Assert.Equal(-1, Module1.SelectProvinceAt(c, 30, 30));
        // A click that hits a window leaves the earlier selection in place.
        Assert.Equal("Meldavia", Kit.Row(c, c->ints[38352], 1));
    }

    [Fact]
    public void UnitListSortsPagesAndShowsTheSelectedUnit()
    {
        MainCanvas* c = Kit.Start();
        int list = c->ints[38360], stats = c->ints[38361];
        Assert.Equal(0, Nf(c, 20, 20));
        Assert.Equal("   Name     At: De:", Kit.Row(c, list, 0));
        Assert.Equal("Bera  Knt   11   9", Kit.Row(c, list, 1));
        Assert.Equal("AldricLord   8   7", Kit.Row(c, list, 2));
        Assert.Equal("  more...", Kit.Row(c, list, 3));
        Assert.Equal("Meldavia Army45", Kit.Row(c, stats, 0));
        Assert.Equal("24y  Le7  Mi12 Wi6", Kit.Row(c, stats, 1));
        // Four commanders with soldiers: three rows, then the next page
        Module1.SetUnitField(c, 2, 136, 0);
        Module1.SetUnitField(c, 3, 136, 0);
        Assert.Equal(0, Nf(c, 20, 20));
        // The v in the header marks rows on a next page.
        Assert.Equal("   Name v   At: De:", Kit.Row(c, list, 0));
        Assert.Equal("Dava  Capt   9   6", Kit.Row(c, list, 2));
        Assert.Equal("AldricLord   8   7", Kit.Row(c, list, 3));
        // Writing 2 and redrawing with ShowWindow starts the list at the third sorted unit, and ^
        // marks rows above.
        c->ints[114822 + 4 + 2] = 2;
        Module1.ShowWindow(c, list, 0, 8);
        Assert.Equal("^  Name     At: De:", Kit.Row(c, list, 0));
        Assert.Equal("AldricLord   8   7", Kit.Row(c, list, 1));
        Assert.Equal("Corin Capt   7   8", Kit.Row(c, list, 2));
        Assert.Equal("  more...", Kit.Row(c, list, 3));
    }

    [Fact]
    public void EventsOfOtherClansReachThePlayer()
    {
        MainCanvas* c = Kit.Start();
        int line = c->ints[38358];
        int* state = &c->data[2380 + 48];
        // CheckEvents reports clan 2's pending state on the message line, returns 1 and moves the
        // state on: 1 and 3 go to 0, 8 to 9.
        state[2] = 1;
        Assert.Equal(1, Module1.CheckEvents(c));
        Assert.Equal(0, state[2]);
        Assert.Equal("Sarnak sent us a gift.", Kit.Row(c, line, 0));
        Assert.Equal(1, c->data[5]);
        state[2] = 3;
        Module1.CheckEvents(c);
        Assert.Equal("Sarnak broke off talks.", Kit.Row(c, line, 0));
        Assert.Equal(0, state[2]);
        state[2] = 8;
        Module1.CheckEvents(c);
        Assert.Equal("Sarnak is now our ally.", Kit.Row(c, line, 0));
        Assert.Equal(9, state[2]);
        // Clan 3's proposal: no (mode 2), yes (mode 3)
        Assert.Equal(5, state[3]);
        // With answer mode 2, CheckEvents returns 0 and clan 3's state 5 becomes 7; with mode 3 it
        // becomes 4 and the window at c->ints[38354] is emptied.
        c->ints[38341] = 2;
        Assert.Equal(0, Module1.CheckEvents(c));
        Assert.Equal(7, state[3]);
        state[3] = 5;
        c->ints[38341] = 3;
        Module1.CheckEvents(c);
        Assert.Equal(4, state[3]);
        Assert.Equal(0, c->bytes[32 + c->ints[38354]]);
        Assert.Equal(1, c->ints[38337]);
    }

    [Fact]
    public void WindowCallsWriteIntoTheirWindows()
    {
        MainCanvas* c = Kit.Start();
        int line = c->ints[38358];
        // ShowProvince cuts its text to the window's rows, so Sarnak shows as Sarn; -1 clears
        // them.
        Module1.ShowProvince(c, 3);
        Assert.Equal("Sarn", Kit.Row(c, c->ints[38351], 1));
        Assert.Equal("To 60", Kit.Row(c, c->ints[38351], 3));
        Module1.ShowProvince(c, -1);
        Assert.Equal("", Kit.Row(c, c->ints[38351], 1));
        Module1.ShowMessageLine(c, 58);
        Assert.Equal("Gold", Kit.Row(c, line, 0));
        Module1.ShowClanName(c, 3);
        Assert.Equal("Kael", Kit.Row(c, line, 0));
        Module1.ShowNews(c, Kit.Text(c, 34), 9, Kit.Text(c, 37));
        Assert.Equal("SpringWinter", Kit.Row(c, line, 0));
        Assert.Equal(9, c->messageNum);
        // The prompt is the text with its range low first, as "(10-50)?", and the low bound also
        // goes right-aligned into the battle title window.
        Module1.ShowBattleTitle(c, Kit.Text(c, 58), 50, 10);
        Assert.Equal("Gold (10-50)?", Kit.Row(c, line, 0));
        Assert.Equal("        10", Kit.Row(c, c->battleTitleWindow, 0));
        Assert.Equal(-2, c->winmo);
        int screen = c->ints[38350];
        // BGT_ calls take no canvas and write into the window at c->ints[38350], row before
        // column; the last argument, 3, cuts Autumn to Aut, and BGT_cls wipes row 0.
        Module1.BGT_setString(Kit.Text(c, 35), 0, 0, 255);
        Module1.BGT_cls();
        Module1.BGT_setString(Kit.Text(c, 36), 1, 2, 255, 0, 3);
        Module1.BGT_setInteger(77, 2, 0, 255);
        Assert.Equal("", Kit.Row(c, screen, 0));
        Assert.Equal("  Aut", Kit.Row(c, screen, 1));
        Assert.Equal("77", Kit.Row(c, screen, 2));
    }
}
