using System.Text;

// Units, the computer clans' orders, the scenario, the player's turn and choices.
internal partial class Module1
{
    // Write a unit field as li reads it
    internal static unsafe void nc(MainCanvas* c, int a, int b, int v)
    {
        if (a < 0 || a >= 128)
            return;
        sbyte* u = &c->TUJ_bugun_zik[a * 19];
        if (b == 80)
        {
            u[10] = (sbyte)(v & 255);
            u[11] = (sbyte)((u[11] & 0xf0) | (v >> 8 & 15));
        }
        else if (b >= 136)
        {
            u[b / 8] = (sbyte)v;
        }
        else if ((b / 4 & 1) == 0)
        {
            u[b / 8] = (sbyte)((u[b / 8] & 0xf0) | (v & 15));
        }
        else
        {
            u[b / 8] = (sbyte)((u[b / 8] & 15) | (v & 15) << 4);
        }
    }

    // Sort a unit list ([0] count) by a field, highest first, keeping the order of equals
    internal static unsafe short* nk(MainCanvas* c, short* a, int b)
    {
        for (int i = 2; i <= a[0]; i++)
        {
            short u = a[i];
            int j = i - 1;
            while (j >= 1 && li(c, a[j], b) < li(c, u, b))
            {
                a[j + 1] = a[j];
                j--;
            }
            a[j + 1] = u;
        }
        return a;
    }

    // Sort units by strength in the field, best first
    internal static unsafe void nm(MainCanvas* c, int[] a)
    {
        for (int i = 1; i < a.Length; i++)
        {
            int u = a[i];
            int j = i - 1;
            while (j >= 0 && np(c, a[j]) < np(c, u))
            {
                a[j + 1] = a[j];
                j--;
            }
            a[j + 1] = u;
        }
    }

    internal static unsafe int np(MainCanvas* c, int u)
    {
        return (li(c, u, 92) + 8) * (li(c, u, 100) + 112) * mv(c, li(c, u, 104));
    }

    // Clans that touch the clan and are not its allies
    internal static unsafe int lr(MainCanvas* c, int clan)
    {
        int n = 0;
        for (int o = 0; o < 48; o++)
        {
            if (o != clan && c->aj[clan * 48 + 5981 + o] != 0 && c->aj[clan * 48 + 2380 + o] < 8)
                n++;
        }
        return n;
    }

    // The neighbour of p of another, unallied clan that p's clan likes least (-1 if none)
    internal static unsafe int nb(MainCanvas* c, int p)
    {
        int w = c->aj[p * 7 + 4688];
        int r = -1;
        int low = 256;
        for (int g = 0; g < 6 && c->aj[p * 6 + 5585 + g] != -1; g++)
        {
            int s = c->aj[p * 6 + 5585 + g];
            int x = c->aj[s * 7 + 4688];
            if (x == w || c->aj[w * 48 + 2380 + x] >= 8 || c->aj[w * 48 + 76 + x] >= low)
                continue;
            low = c->aj[w * 48 + 76 + x];
            r = s;
        }
        return r;
    }

    // What the clan's soldiers cost: held against its money
    internal static unsafe int nn(MainCanvas* c, int clan)
    {
        return ka(c, 1, 2, clan);
    }

    // Soldiers in p's march list
    internal static unsafe int no(MainCanvas* c, int p)
    {
        int n = 0;
        for (int h = 1; h <= c->ak[p * 129]; h++)
            n += li(c, c->ak[p * 129 + h], 144);
        return n;
    }

    // Call off p's order for defence, percent times in a hundred
    internal static unsafe void nr(MainCanvas* c, int p, int percent)
    {
        if (gp(c, 100) < percent)
            c->aj[p + 5212] = 4;
    }

    // Give p the order to march on q with the best units up to limit soldiers; 1 if given
    internal static unsafe int nq(MainCanvas* c, int p, int order, int q, int limit)
    {
        if (q == -1 || le(c, 0, p, limit)[0] == 0)
            return 0;
        c->aj[p + 5212] = order;
        c->aj[p + 5278] = q;
        return 1;
    }

    // Move p's units to the own neighbour with the most foreign neighbours
    internal static unsafe int ns(MainCanvas* c, int p)
    {
        int best = -1;
        int most = 0;
        for (int g = 0; g < 6 && c->aj[p * 6 + 5585 + g] != -1; g++)
        {
            int q = c->aj[p * 6 + 5585 + g];
            int foreign = ka(c, 8, 0, q);
            if (c->aj[q * 7 + 4688] == c->aj[p * 7 + 4688] && foreign > most)
            {
                most = foreign;
                best = q;
            }
        }
        if (nq(c, p, 7, best, 65535) == 0)
            return 0;
        c->aj[p + 5410] = no(c, p);
        return 1;
    }

    // Move p's units to the richest own neighbour with at least a in record 0 and fewer than b soldiers
    internal static unsafe int nt(MainCanvas* c, int p, int a, int b)
    {
        int best = -1;
        int rich = -1;
        for (int g = 0; g < 6 && c->aj[p * 6 + 5585 + g] != -1; g++)
        {
            int q = c->aj[p * 6 + 5585 + g];
            if (c->aj[q * 7 + 4688] == c->aj[p * 7 + 4688] && c->aj[q * 7 + 4684] >= a && ln(c, q) < b && c->aj[q * 7 + 4684] > rich)
            {
                rich = c->aj[q * 7 + 4684];
                best = q;
            }
        }
        return nq(c, p, 7, best, 65535);
    }

    // Attack with amount soldiers the weakest neighbour of an unallied clan liked less than level
    internal static unsafe int nu(MainCanvas* c, int p, int amount, int level)
    {
        int w = c->aj[p * 7 + 4688];
        int best = -1;
        int weak = int.MaxValue;
        for (int g = 0; g < 6 && c->aj[p * 6 + 5585 + g] != -1; g++)
        {
            int q = c->aj[p * 6 + 5585 + g];
            int x = c->aj[q * 7 + 4688];
            int strength = ka(c, 4, q, 0);
            if (x == w || c->aj[w * 48 + 2380 + x] >= 8 || c->aj[w * 48 + 76 + x] >= level || strength >= weak)
                continue;
            weak = strength;
            best = q;
        }
        if (nq(c, p, 1, best, amount) == 0)
            return 0;
        c->aj[p + 5410] = amount;
        return 1;
    }

    // Ask the player the question on the message line: yes sets input mode 3
    internal static unsafe void nj(MainCanvas* a)
    {
        int w = a->TUJ_wColWhite;
        int n = Memory(a)[w + WndColumns];
        sbyte* q = stackalloc sbyte[n + 1];
        gh(a, q, 0, Memory(a), w + WndText, n);
        q[n] = 0;
        fixed (byte* t = Encoding.ASCII.GetBytes("MELDAVIA-C\0"))
        {
            if (MessageBox(null, q, (sbyte*)t, 4) == 6)
                *IntField(a, InputModeOffset) = 3;
        }
    }

    // The map of a fresh data work, from the scenario
    internal static unsafe int mu(MainCanvas* a)
    {
        gj(a, a->TUJ_datawork, 26492, (sbyte)-1, 11200);
        nd(a, 77);
        return 1;
    }

    // Read the scenario: the map lines (kind 77, 'M'), or all the others (kind 0)
    internal static unsafe void nd(MainCanvas* c, int kind)
    {
        sbyte* m = Memory(c);
        int* f = stackalloc int[20];
        int i, e;
        if (kind == 0)
        {
            for (i = 0; i < 128; i++)
                c->TUJ_bugun_zik[i * 19 + 17] = -1;
            for (i = 0; i < 48; i++)
                c->TUJ_bugun_zik[2944 + i] = -1;
            for (i = 0; i < 66; i++)
            {
                c->aj[i * 7 + 4688] = -1;
                gj(c, &c->aj[i * 6 + 5585], 0, -1, 6);
            }
        }
        int p = hn(c, "scenario.txt");
        for (i = p; m[i] != 0; i = e)
        {
            e = i + gl(c, m, i) + 1;
            if (m[i] == 35 || (m[i] == 77) != (kind == 77))
                continue;
            int n = 0;
            for (int j = i; j != 0 && n < 20; j = gz(c, m, j, (sbyte)44))
                f[n++] = j;
            int k = gx(c, m, f[1]);
            if (m[i] == 71)
            {
                c->aj[26] = k;
                c->aj[13] = gx(c, m, f[2]);
                c->T = gx(c, m, f[3]);
                c->TUJ_winsel = gx(c, m, f[4]);
                c->ah = c->TUJ_winsel;
                c->TUJ_sys_a[125] = gx(c, m, f[5]);
            }
            if (m[i] == 67)
            {
                c->aj[k + 28] = gx(c, m, f[2]);
                c->TUJ_bugun_zik[2944 + k] = (sbyte)gx(c, m, f[3]);
                c->aj[k + 64584] = gx(c, m, f[4]);
                c->aj[k + 64632] = gx(c, m, f[5]);
            }
            if (m[i] == 80)
            {
                nl(c, &c->TUJ_bugun_zik[2992 + k * 8], m, f[2], 8);
                for (int r = 0; r < 7; r++)
                    c->aj[k * 7 + 4684 + r] = gx(c, m, f[3 + r]);
                for (int g = 10; g < n; g++)
                    c->aj[k * 6 + 5585 + g - 10] = gx(c, m, f[g]);
            }
            if (m[i] == 85)
            {
                nl(c, &c->TUJ_bugun_zik[k * 19], m, f[2], 6);
                nl(c, &c->TUJ_bugun_zik[k * 19 + 6], m, f[3], 4);
                nc(c, k, 80, gx(c, m, f[4]));
                for (int s = 0; s < 11; s++)
                    nc(c, k, s * 4 + 92, gx(c, m, f[5 + s]));
                nc(c, k, 136, gx(c, m, f[16]));
                nc(c, k, 144, gx(c, m, f[17]));
            }
            if (m[i] == 82)
            {
                c->aj[k * 48 + 76 + gx(c, m, f[2])] = gx(c, m, f[3]);
                c->aj[k * 48 + 2380 + gx(c, m, f[2])] = gx(c, m, f[4]);
            }
            if (m[i] == 77)
            {
                for (int x = 0; m[f[2] + x] != 0; x++)
                    c->TUJ_datawork[26492 + k * 140 + x] = (sbyte)(m[f[2] + x] == 46 ? -1 : m[f[2] + x] - 65);
            }
        }
        hb(c, p);
    }

    // A name of len bytes, padded with spaces
    internal static unsafe void nl(MainCanvas* c, sbyte* d, sbyte* m, int i, int len)
    {
        gj(c, d, 0, (sbyte)32, len);
        gh(c, d, 0, m, i, gl(c, m, i) < len ? gl(c, m, i) : len);
    }
}
