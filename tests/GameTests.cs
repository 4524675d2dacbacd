/*
 * xUnit tests, each of which starts from the game that Kit.Start returns and checks Module1
 * against fixed scenario numbers. The helpers read province orders and counted unit lists.
 */
using System.Linq;
using Xunit;

public unsafe class GameTests
{
    /// <summary>
    /// data[5212 + p] is province p's order, the slot that OrderMarch and MaybeDefend write.
    /// </summary>
    static int[] Orders(MainCanvas* c)
    {
        return Enumerable.Range(0, 9).Select(p => c->data[5212 + p]).ToArray();
    }

    /// <summary>
    /// The list's count is in a[0], so its units are a[1] to a[count].
    /// </summary>
    static int[] List(short* a)
    {
        return Enumerable.Range(1, a[0]).Select(i => (int)a[i]).ToArray();
    }

    [Fact]
    public void TurnGivesEveryComputerProvinceAnOrder()
    {
        MainCanvas* c = Kit.Start();
        // data[8408] and data[8409] are the random seeds, so setting them makes EndTurn
        // repeatable.
        c->data[8408] = 5;
        c->data[8409] = 9;
        Module1.EndTurn(c);
        int[] orders = Orders(c);
        // Provinces 0 to 2 get no order, while 3 to 8 each get one from 1 to 10; data[7] is
        // turnClan, so the player clan is 1.
        Assert.Equal(new[] { 0, 0, 0 }, orders.Take(3));
        Assert.All(orders.Skip(3), o => Assert.InRange(o, 1, 10));
        Assert.Equal(1, c->data[7]);
        Assert.Equal(1, c->newData);
        c = Kit.Start();
        c->data[8408] = 5;
        c->data[8409] = 9;
        Module1.EndTurn(c);
        // A fresh start with the same seeds must give exactly the same orders.
        Assert.Equal(orders, Orders(c));
    }

    [Fact]
    public void ScenarioKeepsWhatItDoesNotNameOutOfTheWay()
    {
        MainCanvas* c = Kit.Start();
        // Province 5's neighbour slots are all full, with {0, 1, 2, 3, 4, 7}.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 7 }, Enumerable.Range(0, 6).Select(g => c->data[5 * 6 + 5585 + g]));
        Assert.Equal(-1, c->data[20 * 7 + 4688]);
        Assert.Equal(-1, c->data[20 * 6 + 5585]);
        // Province 20 and unit 50 keep the -1 that the kind-0 reset wrote; field 136 is byte 17 of
        // a unit's record.
        Assert.Equal(-1, Module1.UnitField(c, 50, 136));
        Assert.Equal(-1, Module1.Capital(c, 10));
        Assert.Equal(0, Module1.ProvinceInfo(c, 1, 0, 0));
        // Field 80 has 12 bits: 1528 = 5 * 256 + 248, so byte 10 holds 248 and the low nibble of
        // byte 11 holds 5.
        Assert.Equal(1528, Module1.UnitField(c, 0, 80));
        // Fields 92 to 132 are nibbles from the high half of byte 11 to byte 16, so each is 0 to
        // 15; fields 136 and 144 are whole bytes 17 and 18.
        Assert.Equal(new[] { 12, 9, 11, 8, 7, 10, 9, 1, 1, 1, 1, 0, 60 },
            Enumerable.Range(0, 13).Select(f => Module1.UnitField(c, 0, f < 11 ? 92 + f * 4 : 136 + (f - 11) * 8)));
    }

    [Fact]
    public void ConquestOfACapitalTakesTheClan()
    {
        MainCanvas* c = Kit.Start();
        Module1.Annex(c, 7, 5);
        Assert.Equal(2, c->data[7 * 7 + 4688]);
        Assert.Equal(3, c->data[8 * 7 + 4688]);
        // Province 4 is given order 1, and province 1's data[4689] is set to 3, before Annex(3,
        // 1).
        c->data[5212 + 4] = 1;
        c->data[1 * 7 + 4689] = 3;
        Module1.Annex(c, 3, 1);
        Assert.All(new[] { 3, 4, 5, 7 }, p => Assert.Equal(1, c->data[p * 7 + 4688]));
        Assert.Equal(3, c->data[4 * 7 + 4689]);
        // Taking the capital hands over provinces 3, 4, 5 and 7, clears province 4's order to -1
        // and unit 4's field 136 to -1, and leaves clan 2 with no provinces.
        Assert.Equal(-1, c->data[5212 + 4]);
        Assert.Equal(-1, Module1.UnitField(c, 4, 136));
        Assert.Equal(0, Module1.ProvinceInfo(c, 1, 0, 2));
    }

    [Fact]
    public void MovingAUnitAveragesTraining()
    {
        MainCanvas* c = Kit.Start();
        Module1.MoveUnit(c, 2, 0);
        Assert.Equal(0, Module1.UnitField(c, 2, 136));
        // A weighted average of 30 over 105 and 20 over 40: 3950 / 145 = 27 by integer division.
        Assert.Equal((30 * 105 + 20 * 40) / 145, c->data[4687]);
        Module1.MoveUnit(c, 2, 0);
        // Moving the unit into its own province again leaves the value at 27.
        Assert.Equal(27, c->data[4687]);
    }

    [Fact]
    public void TrainingRaisesAndLowersSkills()
    {
        MainCanvas* c = Kit.Start();
        // Each unit has 4 experience bytes from units[2432]; exp[0] is unit 1's first.
        sbyte* exp = &c->units[2432 + 1 * 4];
        // Bera's attack 11, growth 2: experience grows threefold
        Module1.TrainUnit(c, 1, 0, 50);
        Assert.Equal(12, Module1.UnitField(c, 1, 104));
        Assert.Equal(32, exp[0]);
        Module1.TrainUnit(c, 1, 0, -20);
        Assert.Equal(12, exp[0]);
        Module1.TrainUnit(c, 1, 0, -20);
        // A second loss of 20 drops the skill from 12 to 11 and leaves 96 experience.
        Assert.Equal(11, Module1.UnitField(c, 1, 104));
        Assert.Equal(96, exp[0]);
        Module1.SetUnitField(c, 1, 104, 15);
        // At 15 a skill cannot rise, and ChangeSkill returns 0.
        Assert.Equal(0, Module1.ChangeSkill(c, 1, 0, 1));
        Module1.TrainUnit(c, 1, 0, 50);
        // Experience stops at 127, the largest sbyte.
        Assert.Equal(127, exp[0]);
        // Lowering by 9 takes field 108 to 0 and returns 1; lowering below 0 returns 0.
        Assert.Equal(1, Module1.ChangeSkill(c, 1, 1, -9));
        Assert.Equal(0, Module1.UnitField(c, 1, 108));
        Assert.Equal(0, Module1.ChangeSkill(c, 1, 1, -1));
    }

    [Fact]
    public void RelationsGrowBetweenNeighbours()
    {
        MainCanvas* c = Kit.Start();
        // data[a * 48 + 76 + b] is how much clan a likes clan b.
        c->data[1 * 48 + 76 + 5] = 50;
        c->data[2 * 48 + 76 + 3] = 254;
        Module1.GrowRelations(c);
        // Clans 1 and 2 both reach 91, the same value in each direction, while pairs set by hand
        // keep 50 and 254.
        Assert.Equal(91, c->data[1 * 48 + 76 + 2]);
        Assert.Equal(91, c->data[2 * 48 + 76 + 1]);
        Assert.Equal(50, c->data[1 * 48 + 76 + 5]);
        Assert.Equal(254, c->data[2 * 48 + 76 + 3]);
        // data[a * 48 + 5981 + b] is set where clans a and b touch: 1 and 3 do, 1 and 5 do not.
        Assert.Equal(1, c->data[1 * 48 + 5981 + 3]);
        Assert.Equal(0, c->data[1 * 48 + 5981 + 5]);
        // data[8285 + 1] is the average of clan 1's two likings, (91 + 111) / 2 = 101.
        Assert.Equal((91 + 111) / 2, c->data[8285 + 1]);
        // sys[125] comes from the scenario's G line; at 2, a second call does not change 91.
        c->sys[125] = 2;
        Module1.GrowRelations(c);
        Assert.Equal(91, c->data[1 * 48 + 76 + 2]);
    }

    [Fact]
    public void ProvinceQueries()
    {
        MainCanvas* c = Kit.Start();
        Module1.GrowRelations(c);
        Assert.Equal(1, Module1.ProvinceInfo(c, 0, 0, 5));
        Assert.Equal(0, Module1.ProvinceInfo(c, 0, 0, 3));
        Assert.Equal(3, Module1.ProvinceInfo(c, 1, 0, 1));
        // Kind 1 on clan 1: 3 provinces, sub 1 gives 480, and sub 2 gives 180, the figure
        // ClanSoldiers returns.
        Assert.Equal(480, Module1.ProvinceInfo(c, 1, 1, 1));
        Assert.Equal(180, Module1.ProvinceInfo(c, 1, 2, 1));
        Assert.Equal(40, Module1.ProvinceInfo(c, 2, 2, 1));
        Assert.Equal(99 - 70, Module1.ProvinceInfo(c, 2, 2, 4));
        Assert.Equal(1200 / 105, Module1.ProvinceInfo(c, 2, 3, 0));
        c->data[4687] = 50;
        // With data[4687] at 50, kind 2 sub 3 drops from 1200 / 105 = 11 to 0.
        Assert.Equal(0, Module1.ProvinceInfo(c, 2, 3, 0));
        Assert.Equal(20, Module1.ProvinceInfo(c, 3, 10, 0));
        Assert.Equal(25, Module1.ProvinceInfo(c, 3, 6, 0));
        Assert.Equal(Module1.AttackStrength(c, 0) * 105 * 50, Module1.ProvinceInfo(c, 4, 0, 0));
        // Lelia borders clan 2 (Ulm) and clan 3 (Karesh, Vane)
        Assert.Equal(3, Module1.ProvinceInfo(c, 8, 0, 2));
        int[] foes = { 5, 6, 7 };
        // Kind 8 sub 1 picks the strongest foreign neighbour by kind 4 strength, and sub 2 the
        // weakest.
        Assert.Equal(foes.OrderBy(p => -Module1.ProvinceInfo(c, 4, p, 0)).First(), Module1.ProvinceInfo(c, 8, 1, 2));
        Assert.Equal(foes.OrderBy(p => Module1.ProvinceInfo(c, 4, p, 0)).First(), Module1.ProvinceInfo(c, 8, 2, 2));
        c->data[1 * 48 + 2380 + 2] = 8;
        // An alliance level of 8 with clan 2 takes clan 2's province out of the foreign count,
        // leaving 2.
        Assert.Equal(2, Module1.ProvinceInfo(c, 8, 0, 2));
        Assert.Equal(0, Module1.ProvinceInfo(c, 8, 1, 0));
        c->data[8285 + 1] = 80;
        Assert.Equal(2, Module1.ProvinceInfo(c, 8, 2, 2));
    }

    [Fact]
    public void StrengthAndGrowth()
    {
        MainCanvas* c = Kit.Start();
        Assert.Equal(new[] { 19, 26, 152, 255, 304 }, new[] { 0, 2, 12, 15, 16 }.Select(n => Module1.SkillScale(c, n)));
        Assert.Equal(11, Module1.ProvinceBest(c, 0, 104));
        Assert.Equal(12, Module1.ProvinceBest(c, 0, 92));
        // 20 * 123 * 127 = 312420, and 312420 / 256 = 1220.
        Assert.Equal(20 * 123 * 127 / 256, Module1.AttackStrength(c, 0));
        Assert.Equal((12 + 8) * Module1.SkillScale(c, 10), Module1.GovernStrength(c, 0));
        Assert.Equal((12 + 8) * (11 + 8) * Module1.SkillScale(c, 9) / 16, Module1.EconomyStrength(c, 0));
        Module1.ChooseMarchers(c, 0, 0, 50);
        Assert.Equal((7 + 8) * (6 + 112) * Module1.SkillScale(c, 11) / 256, Module1.MarchAttackStrength(c, 0));
        Assert.Equal((12 + 8) * (6 + 112) * Module1.SkillScale(c, 9) / 256, Module1.MarchDefenceStrength(c, 0));
        c->data[4684] = 998;
        Assert.Equal(1, Module1.Growth(c, 0));
        c->data[4684] = 100;
        c->data[4690] = 0;
        Assert.Equal(0, Module1.Growth(c, 0));
        // Karesh's growth follows its own commanders (Kael), not Sarn's (Sarnak), which bears its clan's number 3
        int* seeds = (int*)((byte*)c + 164780);
        int seed1 = seeds[0], seed2 = seeds[1];
        c->data[6 * 7 + 4690] = 60;
        int growth = Module1.Growth(c, 6);
        Module1.SetUnitField(c, 4, 96, 15);
        // The seeds are restored before each call, so the two Growth results use the same random
        // draws.
        seeds[0] = seed1; seeds[1] = seed2;
        Assert.Equal(growth, Module1.Growth(c, 6));
        Module1.SetUnitField(c, 8, 96, 15);
        seeds[0] = seed1; seeds[1] = seed2;
        // Raising unit 8's field 96 raises the growth, while raising unit 4's did not.
        Assert.True(Module1.Growth(c, 6) > growth);
    }

    [Fact]
    public void UnitLists()
    {
        MainCanvas* c = Kit.Start();
        Assert.Equal(new[] { 0, 1, 12 }, List(Module1.UnitList(c, 0, 0, -1)));
        Assert.Equal(new[] { 0, 1, 2, 3, 12 }, List(Module1.UnitList(c, 1, 1, -1)));
        Assert.Equal(new[] { 4, 5, 6, 7 }, Module1.UnitArray(c, 1, 4));
        Assert.Equal(2, Module1.UnitCount(c, 3));
        // Best first: Bera, Aldric, Pim; the march list keeps within the soldiers given
        int[] u = Module1.UnitArray(c, 0, 0);
        Module1.SortUnitsByAttack(c, u);
        Assert.Equal(new[] { 1, 0, 12 }, u);
        // With a limit of 50 soldiers only one unit marches, and the march list holds it alone.
        Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 0 }, Module1.ChooseMarchers(c, 0, 0, 50));
        Assert.Equal(new[] { 1 }, List(&c->marchLists[0]));
        Assert.Equal(45, Module1.MarchSoldiers(c, 0));
        Assert.Equal(new[] { 2, 1, 0, 0, 0, 0, 0 }, Module1.ChooseMarchers(c, 0, 0, 65535));
        short* a = Module1.UnitList(c, 1, 1, -1);
        Module1.DropEmptyUnits(c, a);
        Assert.Equal(new[] { 0, 1, 2, 3 }, List(a));
        // Two keys: attack, then defence among equals
        Module1.SetUnitField(c, 3, 104, 8);
        // SortUnitList is stable, so sorting by 108 first and then by 104 orders by 104 and breaks
        // ties by 108.
        Assert.Equal(new[] { 1, 0, 3, 2 }, List(Module1.SortUnitList(c, Module1.SortUnitList(c, a, 108), 104)));
        Module1.SetUnitField(c, 3, 108, 9);
        Assert.Equal(new[] { 1, 3, 0, 2 }, List(Module1.SortUnitList(c, Module1.SortUnitList(c, a, 108), 104)));
        // Soldiers go to the best unit unless it has half again as many as the next
        Assert.Equal(1, Module1.UnitToReinforce(c, 0));
        Module1.SetUnitField(c, 1, 144, 99);
        Module1.SetUnitField(c, 0, 144, 10);
        Module1.SetUnitField(c, 12, 144, 10);
        Assert.Equal(0, Module1.UnitToReinforce(c, 0));
        // Province 20 has no units, so no unit is chosen.
        Assert.Equal(-1, Module1.UnitToReinforce(c, 20));
    }

    [Fact]
    public void Territory()
    {
        MainCanvas* c = Kit.Start();
        int[] d = Module1.Distances(c, 0);
        // 66, the number of provinces, marks a province that cannot be reached.
        Assert.Equal(new[] { 0, 1, 1, 66, 66 }, d.Take(5));
        Module1.Annex(c, 5, 0);
        Assert.Equal(2, Module1.Distances(c, 1)[2]);
        Assert.Equal(1, Module1.Connected(c, 1, 2));
        Assert.Equal(0, Module1.Connected(c, 0, 3));
        Assert.Equal(1, Module1.IsNeighbour(c, 0, 5));
        Assert.Equal(0, Module1.IsNeighbour(c, 0, 3));
        Assert.Equal(0, Module1.AtWar(c, 1));
        c->data[1 * 48 + 2380 + 3] = 6;
        // An alliance level of 6 from clan 1 towards clan 3 is enough for AtWar to return 1.
        Assert.Equal(1, Module1.AtWar(c, 1));
        Assert.Equal(1, Module1.IsCapital(c, 0));
        Assert.Equal(0, Module1.IsCapital(c, 1));
        Module1.FrontierLevels(c, 0);
        // data[64680 + p] holds each province's frontier level, from 1 to 3 here.
        Assert.Equal(new[] { 3, 3, 3, 2, 2, 3, 2, 2, 1 }, Enumerable.Range(0, 9).Select(p => c->data[64680 + p]));
    }

    [Fact]
    public void RandomNumbersFollowTheirSeeds()
    {
        MainCanvas* c = Kit.Start();
        c->data[8408] = 77;
        c->data[8409] = 3;
        int[] a = Enumerable.Range(0, 20).Select(i => Module1.RandomNumber(c, 10)).ToArray();
        Assert.All(a, v => Assert.InRange(v, 0, 9));
        Assert.True(a.Distinct().Count() > 3);
        c->data[8408] = 77;
        c->data[8409] = 3;
        Assert.Equal(a, Enumerable.Range(0, 20).Select(i => Module1.RandomNumber(c, 10)));
        // Seed 5000 comes back as 2 after one draw, and the first seed steps from 77 to 78.
        c->data[8409] = 5000;
        Module1.RandomNumber(c);
        Assert.Equal(2, c->data[8409]);
        Assert.Equal(78, c->data[8408]);
    }

    [Fact]
    public void OrdersOfTheComputerClans()
    {
        MainCanvas* c = Kit.Start();
        Module1.GrowRelations(c);
        Assert.Equal(2, Module1.HostileClanCount(c, 1));
        c->data[1 * 48 + 2380 + 2] = 8;
        // Level 8 makes clan 2 an ally, so only one hostile clan remains.
        Assert.Equal(1, Module1.HostileClanCount(c, 1));
        Assert.Equal(6, Module1.LeastLikedNeighbour(c, 2));
        Assert.Equal(7, Module1.LeastLikedNeighbour(c, 4));
        Assert.Equal(180, Module1.ClanSoldiers(c, 1));
        // Sarn sends its commanders to Ulm, which borders most foreigners
        Assert.Equal(1, Module1.MarchToFrontier(c, 3));
        // Order 7, target 5, and data[5410 + 3] holds 125, the soldiers in the march list.
        Assert.Equal(new[] { 7, 5, 125 }, new[] { c->data[5212 + 3], c->data[5278 + 3], c->data[5410 + 3] });
        Assert.Equal(2, c->marchLists[3 * 129]);
        // Tovar to the richest own neighbour, or to one with few soldiers
        Assert.Equal(0, Module1.MarchToRichest(c, 4, 300, 999));
        Assert.Equal(0, c->data[5212 + 4]);
        Assert.Equal(1, Module1.MarchToRichest(c, 4, 0, 999));
        Assert.Equal(3, c->data[5278 + 4]);
        // A limit of 50 soldiers rules out province 3, and the move goes to 5 instead.
        Assert.Equal(1, Module1.MarchToRichest(c, 4, 0, 50));
        Assert.Equal(5, c->data[5278 + 4]);
        // Ulm attacks the weakest neighbour of a clan it likes less than the level
        int[] foes = { 0, 1, 2, 7 };
        // At level 50 no neighbour's clan is liked that little; with 10 soldiers ChooseMarchers
        // finds no unit to send.
        Assert.Equal(0, Module1.AttackWeakest(c, 5, 40, 50));
        Assert.Equal(0, Module1.AttackWeakest(c, 5, 10, 200));
        Assert.Equal(1, Module1.AttackWeakest(c, 5, 40, 200));
        Assert.Equal(new[] { 1, foes.OrderBy(p => Module1.ProvinceInfo(c, 4, p, 0)).First(), 40 }, new[] { c->data[5212 + 5], c->data[5278 + 5], c->data[5410 + 5] });
        Module1.MaybeDefend(c, 5, 0);
        Assert.Equal(1, c->data[5212 + 5]);
        // RandomNumber(100) is below 100 on every draw, so 100 always switches to defence, and 0
        // never does.
        Module1.MaybeDefend(c, 5, 100);
        Assert.Equal(4, c->data[5212 + 5]);
        // No commanders, no order
        Module1.SetUnitField(c, 7, 136, 3);
        // Unit 7's field 136 moves it to province 3, leaving province 5 with no units to march.
        Assert.Equal(0, Module1.MarchToFrontier(c, 5));
    }
}
