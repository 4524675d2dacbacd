using System.Text;

// Units, the computer clans' orders, the scenario, the player's turn and choices.
internal partial class Module1
{
    // Write a unit field as UnitField reads it
    internal static unsafe void SetUnitField(MainCanvas* canvas, int unit, int field, int value)
    {
        // Unit numbers outside 0 to 127 are ignored, since there are 128 records of 19 bytes.
        if (unit < 0 || unit >= 128)
            return;
        sbyte* u = &canvas->units[unit * 19];
        // A field number is a bit offset into the record. Field / 8 picks the byte and the parity
        // of field / 4 picks the low or high nibble, so field 92 is the high nibble of byte 11.
        if (field == 80)
        {
            // Field 80 holds 12 bits. For example, 0x2A5 puts 0xA5 in byte 10 and 2 in the low
            // nibble of byte 11, and the high nibble (field 92) is left alone.
            u[10] = (sbyte)(value & 255);
            u[11] = (sbyte)((u[11] & 0xf0) | (value >> 8 & 15));
        }
        else if (field >= 136)
        {
            // Fields from 136 up are whole bytes: 136 is byte 17 and 144 is byte 18.
            u[field / 8] = (sbyte)value;
        }
        else if ((field / 4 & 1) == 0)
        {
            // Nibble fields keep only the low 4 bits, so 16 is stored as 0.
            u[field / 8] = (sbyte)((u[field / 8] & 0xf0) | (value & 15));
        }
        else
        {
            u[field / 8] = (sbyte)((u[field / 8] & 15) | (value & 15) << 4);
        }
    }

    // Sort a unit list ([0] count) by a field, highest first, keeping the order of equals
    internal static unsafe short* SortUnitList(MainCanvas* canvas, short* list, int field)
    {
        for (int i = 2; i <= list[0]; i++)
        {
            short u = list[i];
            int j = i - 1;
            // The strict comparison never moves a unit past an equal one. Callers can therefore
            // sort by the minor key first and the main key last.
            while (j >= 1 && UnitField(canvas, list[j], field) < UnitField(canvas, u, field))
            {
                list[j + 1] = list[j];
                j--;
            }
            list[j + 1] = u;
        }
        return list;
    }

    // Sort units by strength in the field, best first
    internal static unsafe void SortUnitsByAttack(MainCanvas* canvas, int[] units)
    {
        for (int i = 1; i < units.Length; i++)
        {
            int u = units[i];
            int j = i - 1;
            while (j >= 0 && UnitAttack(canvas, units[j]) < UnitAttack(canvas, u))
            {
                units[j + 1] = units[j];
                j--;
            }
            units[j + 1] = u;
        }
    }

    /// <summary>
    /// This is the product AttackStrength uses, without the division by 0x100; sorting only
    /// compares, so the scale does not matter. Fields 92, 100 and 104 all 0 give 8 * 112 * 19 =
    /// 17024.
    /// </summary>
    internal static unsafe int UnitAttack(MainCanvas* canvas, int u)
    {
        return (UnitField(canvas, u, 92) + 8) * (UnitField(canvas, u, 100) + 112) * SkillScale(canvas, UnitField(canvas, u, 104));
    }

    // Clans that touch the clan and are not its allies
    internal static unsafe int HostileClanCount(MainCanvas* canvas, int clan)
    {
        int n = 0;
        for (int o = 0; o < 48; o++)
        {
            // These are two 48 by 48 tables: nonzero at 5981 means the clans touch, and 8 or more
            // at 2380 means they are allied and not counted.
            if (o != clan && canvas->data[clan * 48 + 5981 + o] != 0 && canvas->data[clan * 48 + 2380 + o] < 8)
                n++;
        }
        return n;
    }

    // The neighbour of p of another, unallied clan that p's clan likes least (-1 if none)
    internal static unsafe int LeastLikedNeighbour(MainCanvas* canvas, int p)
    {
        int w = canvas->data[p * 7 + 4688];
        int r = -1;
        int low = 256;
        // Each neighbour list has at most six provinces and ends early at the first -1.
        for (int g = 0; g < 6 && canvas->data[p * 6 + 5585 + g] != -1; g++)
        {
            int s = canvas->data[p * 6 + 5585 + g];
            int x = canvas->data[s * 7 + 4688];
            // The start value of 256 rules out likings of 256 and above. Ties keep the first
            // neighbour found.
            if (x == w || canvas->data[w * 48 + 2380 + x] >= 8 || canvas->data[w * 48 + 76 + x] >= low)
                continue;
            low = canvas->data[w * 48 + 76 + x];
            r = s;
        }
        return r;
    }

    // What the clan's soldiers cost: held against its money
    internal static unsafe int ClanSoldiers(MainCanvas* canvas, int clan)
    {
        return ProvinceInfo(canvas, 1, 2, clan);
    }

    // Soldiers in p's march list
    internal static unsafe int MarchSoldiers(MainCanvas* canvas, int p)
    {
        int n = 0;
        // A march list row is 129 shorts: [0] is the count and the unit numbers follow.
        for (int h = 1; h <= canvas->marchLists[p * 129]; h++)
            n += UnitField(canvas, canvas->marchLists[p * 129 + h], 144);
        return n;
    }

    // Call off p's order for defence, percent times in a hundred
    internal static unsafe void MaybeDefend(MainCanvas* canvas, int p, int percent)
    {
        if (RandomNumber(canvas, 100) < percent)
            canvas->data[p + 5212] = 4;
    }

    // Give p the order to march on q with the best units up to limit soldiers; 1 if given
    internal static unsafe int OrderMarch(MainCanvas* canvas, int p, int order, int q, int limit)
    {
        // q is -1 when the caller found no target. Nothing is written then, nor when no units are
        // chosen.
        if (q == -1 || ChooseMarchers(canvas, 0, p, limit)[0] == 0)
            return 0;
        // The order code goes to p + 5212 and its target to p + 5278. Callers use 1 to attack, 4
        // to defend and 7 to move.
        canvas->data[p + 5212] = order;
        canvas->data[p + 5278] = q;
        return 1;
    }

    // Move p's units to the own neighbour with the most foreign neighbours
    internal static unsafe int MarchToFrontier(MainCanvas* canvas, int p)
    {
        int best = -1;
        // Because the start is 0, a neighbour without foreign neighbours is never picked. best
        // then stays -1 and no order is given.
        int most = 0;
        for (int g = 0; g < 6 && canvas->data[p * 6 + 5585 + g] != -1; g++)
        {
            int q = canvas->data[p * 6 + 5585 + g];
            int foreign = ProvinceInfo(canvas, 8, 0, q);
            if (canvas->data[q * 7 + 4688] == canvas->data[p * 7 + 4688] && foreign > most)
            {
                most = foreign;
                best = q;
            }
        }
        if (OrderMarch(canvas, p, 7, best, 65535) == 0)
            return 0;
        canvas->data[p + 5410] = MarchSoldiers(canvas, p);
        return 1;
    }

    // Move p's units to the richest own neighbour with a farm of at least minFarm and fewer than maxSoldiers soldiers
    internal static unsafe int MarchToRichest(MainCanvas* canvas, int p, int minFarm, int maxSoldiers)
    {
        int best = -1;
        // Starting at -1 lets a farm of 0 qualify when minFarm allows it.
        int rich = -1;
        for (int g = 0; g < 6 && canvas->data[p * 6 + 5585 + g] != -1; g++)
        {
            int q = canvas->data[p * 6 + 5585 + g];
            if (canvas->data[q * 7 + 4688] == canvas->data[p * 7 + 4688] && canvas->data[q * 7 + 4684] >= minFarm && ProvinceSoldiers(canvas, q) < maxSoldiers && canvas->data[q * 7 + 4684] > rich)
            {
                rich = canvas->data[q * 7 + 4684];
                best = q;
            }
        }
        return OrderMarch(canvas, p, 7, best, 65535);
    }

    // Attack with amount soldiers the weakest neighbour of an unallied clan liked less than level
    internal static unsafe int AttackWeakest(MainCanvas* canvas, int p, int amount, int level)
    {
        int w = canvas->data[p * 7 + 4688];
        int best = -1;
        int weak = int.MaxValue;
        for (int g = 0; g < 6 && canvas->data[p * 6 + 5585 + g] != -1; g++)
        {
            int q = canvas->data[p * 6 + 5585 + g];
            int x = canvas->data[q * 7 + 4688];
            int strength = ProvinceInfo(canvas, 4, q, 0);
            if (x == w || canvas->data[w * 48 + 2380 + x] >= 8 || canvas->data[w * 48 + 76 + x] >= level || strength >= weak)
                continue;
            weak = strength;
            best = q;
        }
        if (OrderMarch(canvas, p, 1, best, amount) == 0)
            return 0;
        // This records the amount asked for, not the number of soldiers ChooseMarchers picked.
        canvas->data[p + 5410] = amount;
        return 1;
    }

    // Ask the player the question on the message line: yes sets input mode 3
    internal static unsafe void AskPlayer(MainCanvas* canvas)
    {
        int w = canvas->messageLine;
        int n = Memory(canvas)[w + WndColumns];
        // A copy is made and ended with a zero byte because MessageBox needs a terminated string.
        sbyte* q = stackalloc sbyte[n + 1];
        CopyBytes(canvas, q, 0, Memory(canvas), w + WndText, n);
        q[n] = 0;
        fixed (byte* t = Encoding.ASCII.GetBytes("MELDAVIA-C\0"))
        {
            // Style 4 is MB_YESNO and 6 is IDYES in the Win32 API.
            if (MessageBox(null, q, (sbyte*)t, 4) == 6)
                *IntField(canvas, InputModeOffset) = 3;
        }
    }

    // The map of a fresh data work, from the scenario
    internal static unsafe int FreshMap(MainCanvas* canvas)
    {
        // The 11200 bytes cover the whole 80 by 140 map.
        Fill(canvas, canvas->dataWork, 26492, (sbyte)-1, 11200);
        ReadScenario(canvas, 77);
        return 1;
    }

    // Read the scenario: the map lines (kind 77, 'M'), or all the others (kind 0)
    internal static unsafe void ReadScenario(MainCanvas* canvas, int kind)
    {
        sbyte* m = Memory(canvas);
        int* f = stackalloc int[20];
        int i, e;
        // Kind 0 sets unit provinces (byte 17), the clan bytes at 2944, and province owners and
        // neighbours to -1. Anything the scenario omits then reads as absent.
        if (kind == 0)
        {
            for (i = 0; i < 128; i++)
                canvas->units[i * 19 + 17] = -1;
            for (i = 0; i < 48; i++)
                canvas->units[2944 + i] = -1;
            for (i = 0; i < 66; i++)
            {
                canvas->data[i * 7 + 4688] = -1;
                Fill(canvas, &canvas->data[i * 6 + 5585], 0, -1, 6);
            }
        }
        int p = LoadResource(canvas, "scenario.txt");
        for (i = p; m[i] != 0; i = e)
        {
            // e is computed before any skip so that continue moves to the next zero-ended line.
            e = i + StringLength(canvas, m, i) + 1;
            // '#' lines are skipped. 'M' lines are read only for kind 77 and all other lines only
            // otherwise.
            if (m[i] == 35 || (m[i] == 77) != (kind == 77))
                continue;
            int n = 0;
            // f[0] is the line's letter and f[1] onward are the comma-separated values, at most 20
            // in all.
            for (int j = i; j != 0 && n < 20; j = NextToken(canvas, m, j, (sbyte)44))
                f[n++] = j;
            int k = ParseNumber(canvas, m, f[1]);
            if (m[i] == 71)
            {
                canvas->data[26] = k;
                canvas->data[13] = ParseNumber(canvas, m, f[2]);
                canvas->T = ParseNumber(canvas, m, f[3]);
                canvas->playerClan = ParseNumber(canvas, m, f[4]);
                // The turn starts with the player's clan.
                canvas->turnClan = canvas->playerClan;
                canvas->sys[125] = ParseNumber(canvas, m, f[5]);
            }
            if (m[i] == 67)
            {
                canvas->data[k + 28] = ParseNumber(canvas, m, f[2]);
                canvas->units[2944 + k] = (sbyte)ParseNumber(canvas, m, f[3]);
                canvas->data[k + 64584] = ParseNumber(canvas, m, f[4]);
                canvas->data[k + 64632] = ParseNumber(canvas, m, f[5]);
            }
            // The eleventh value onward becomes the neighbour list, in order.
            if (m[i] == 80)
            {
                CopyName(canvas, &canvas->units[2992 + k * 8], m, f[2], 8);
                for (int r = 0; r < 7; r++)
                    canvas->data[k * 7 + 4684 + r] = ParseNumber(canvas, m, f[3 + r]);
                for (int g = 10; g < n; g++)
                    canvas->data[k * 6 + 5585 + g - 10] = ParseNumber(canvas, m, f[g]);
            }
            if (m[i] == 85)
            {
                CopyName(canvas, &canvas->units[k * 19], m, f[2], 6);
                CopyName(canvas, &canvas->units[k * 19 + 6], m, f[3], 4);
                SetUnitField(canvas, k, 80, ParseNumber(canvas, m, f[4]));
                for (int s = 0; s < 11; s++)
                    SetUnitField(canvas, k, s * 4 + 92, ParseNumber(canvas, m, f[5 + s]));
                SetUnitField(canvas, k, 136, ParseNumber(canvas, m, f[16]));
                SetUnitField(canvas, k, 144, ParseNumber(canvas, m, f[17]));
            }
            if (m[i] == 82)
            {
                canvas->data[k * 48 + 76 + ParseNumber(canvas, m, f[2])] = ParseNumber(canvas, m, f[3]);
                canvas->data[k * 48 + 2380 + ParseNumber(canvas, m, f[2])] = ParseNumber(canvas, m, f[4]);
            }
            if (m[i] == 77)
            {
                for (int x = 0; m[f[2] + x] != 0; x++)
                    canvas->dataWork[26492 + k * 140 + x] = (sbyte)(m[f[2] + x] == 46 ? -1 : m[f[2] + x] - 65);
            }
        }
        // The f positions point into this buffer and are not valid after it is freed.
        FreeBytes(canvas, p);
    }

    // A name of len bytes, padded with spaces
    internal static unsafe void CopyName(MainCanvas* canvas, sbyte* d, sbyte* m, int i, int len)
    {
        // Names are not terminated: spaces fill the rest and longer sources are cut at len.
        Fill(canvas, d, 0, (sbyte)32, len);
        CopyBytes(canvas, d, 0, m, i, StringLength(canvas, m, i) < len ? StringLength(canvas, m, i) : len);
    }
}
