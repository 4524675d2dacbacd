unsafe internal partial class Module1
{
    // 1 when iTo can be reached from iFrom through provinces of iFrom's clan
    internal static int Connected(MainCanvas *canvas, int iFrom, int iTo)
    {
        // Distances gives the hop count from iFrom to every province over land held by iFrom's
        // clan, and this method only reads the entry for iTo.
        int[] n = { 0 };
        int result = 0;
        n = Distances(canvas, iFrom);
        // Only iFrom itself has distance 0, so a province is never reported as connected to
        // itself. Unreached entries keep the start value Distances gives them, and the upper bound
        // of 65 relies on that value being larger.
        if ((n[iTo] > 0) && (n[iTo] <= 65))
        {
            result = 1;
        }

        return result;
    }

    // The best value of a field among a province's units
    internal static int ProvinceBest(MainCanvas *canvas, int province, int field)
    {
        int n;
        int result = 0;
        // Scans all 128 unit slots and keeps the largest value of the field among units whose
        // field 136 equals province. Because the result starts at 0, a province with no units, or
        // only negative values, yields 0.
        for (n = 0; n < 128; n++)
        {
            if ((province == UnitField(canvas, n, 136)) && (result < UnitField(canvas, n, field)))
            {
                result = UnitField(canvas, n, field);
            }
        }
        return result;
    }

    internal static byte IsNeighbour(MainCanvas *canvas, int iArea, int iOther)
    {
        int n;
        int s = 0;
        // Reads the six neighbour slots of iArea, the same rows Distances walks. The scan does not
        // stop at the -1 end marker, so an iOther of -1 matches any -1 slot.
        for (n = 0; n < 6; n++)
        {
            s = canvas->ints[32787 + (iArea * 6 + 5585 + n)];
            if (s == iOther)
            {
                break;
            }
        }
        byte result;
        // After a break s holds the match; otherwise it holds the last slot's value, so this one
        // comparison covers both outcomes.
        if (s == iOther)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static byte AtWar(MainCanvas *canvas, int iArea)
    {
        int n;
        // iArea owns a row of 48 ints starting at 2380 + iArea * 48. The loop stops at the first
        // entry equal to 6, so an n below 48 means such an entry exists.
        for (n = 0; n < 48; n++)
        {
            if (canvas->ints[32787 + (iArea * 48 + 2380 + n)] == 6)
            {
                break;
            }
        }
        byte result;
        if (n != 48)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static byte IsCapital(MainCanvas *canvas, int i)
    {
        byte result;
        // Slot 4688 of the 7-int province record holds the owning clan. The province is a capital
        // when Capital returns its own index for that clan.
        if (Capital(canvas, canvas->ints[32787 + (i * 7 + 4688)]) == i)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static int Growth(MainCanvas* canvas, int iArea)
    {
        // The product of economy strength, record slot 4690 and a random factor of
        // RandomNumber(32) + 32 is divided by slot 4684 + 8, then rounded by adding 96 and
        // dividing by 128. For example, strength 400, slot 4690 of 4, factor 40 and slot 4684 of
        // 32 give 64000 / 40 = 1600, and (1600 + 96) / 128 = 13.
        int n = (EconomyStrength(canvas, iArea) * canvas->ints[32787 + (iArea * 7 + 4690)] * (RandomNumber(canvas, 32) + 32) / (canvas->ints[32787 + (iArea * 7 + 4684)] + 8) + 96) / 128;
        int result;
        // Caps the growth so slot 4684 plus the result never passes 999; with slot 4684 at 995 the
        // result is at most 4, whatever the formula gives.
        if (n < 999 - canvas->ints[32787 + (iArea * 7 + 4684)])
        {
            result = n;
        }
        else
        {
            result = 999 - canvas->ints[32787 + (iArea * 7 + 4684)];
        }
        return result;
    }

    internal static void me(MainCanvas* canvas, int iPos, int iSign, int n)
    {
    }

    internal static int[] Distances(MainCanvas *canvas, int iOrigin)
    {
        // Holds one entry per province for all 66 provinces. Only dist[iOrigin] is set to 0 here;
        // every other entry keeps the memset start value until a shorter path is found.
        int[] dist = new int[66];
        TUS.memset(dist, 66, 66);
        dist[iOrigin] = 0;
        int n;
        int r = canvas->ints[32787 + (iOrigin * 7 + 4688)];
        // Breadth-first search in rounds: round n expands every province whose distance is exactly
        // n, so distances grow one hop per round and 66 rounds are enough for any path.
        for (n = 0; n < 66; n++)
        {
            int changed = 0;
            for (int i = 0; i < 66; i++)
            {
                if (dist[i] != n)
                {
                    continue;
                }
                for (int j = 0; j < 6; j++)
                {
                    // Neighbour lists hold six slots per province, and -1 ends a list early.
                    int d = canvas->ints[32787 + (i * 6 + 5585 + j)];
                    if (d != -1)
                    {
                        // A neighbour is entered only when it belongs to the origin's clan r and
                        // would get a shorter distance. For example, origin A gives its same-clan
                        // neighbour B 1 and B's same-clan neighbour C 2, while an enemy neighbour
                        // D keeps its start value.
                        if ((canvas->ints[32787 + (d * 7 + 4688)] == r) && (dist[d] > n+1))
                        {
                            dist[d] = n + 1;
                            changed = 1;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // A round that sets nothing means no province has distance n + 1, so later rounds
            // could not change anything either.
            if (changed == 0)
            {
                break;
            }
        }
        return dist;
    }

    internal static void OpenUnitWindows(MainCanvas *canvas)
    {
        // Fills a 15-byte window descriptor at bytes 441989 to 442003 and opens the unit list
        // window, storing its handle in ints[38360], which ShowWindow compares against. The
        // (sbyte) cast wraps if ints[32804] * 2 + 4 exceeds 127.
        canvas->bytes[441989] = 1;
        canvas->bytes[441990] = -128;
        canvas->bytes[441991] = (sbyte)(canvas->ints[32804] * 2 + 4);
        canvas->bytes[441992] = 19;
        canvas->bytes[441993] = 0;
        canvas->bytes[441994] = 1;
        canvas->bytes[441995] = 6;
        canvas->bytes[441996] = 4;
        canvas->bytes[441997] = 0;
        canvas->bytes[441998] = 0;
        canvas->bytes[441999] = 0;
        canvas->bytes[442000] = 1;
        canvas->bytes[442001] = -1;
        canvas->bytes[442002] = -1;
        canvas->bytes[442003] = -1;
        canvas->ints[38360] = OpenWindow(canvas, &canvas->bytes[441989], 0);

        // The same descriptor buffer is reused for the unit details window, so these bytes are
        // written only after the first OpenWindow call has returned. Only the first three bytes
        // differ, and they are derived from ints[32804] * 7 + 58 and the constant 3.
        canvas->bytes[441989] = (sbyte)(canvas->ints[32804] * 7 + 58);
        canvas->bytes[441990] = -128;
        canvas->bytes[441991] = 3;
        canvas->bytes[441992] = 19;
        canvas->bytes[441993] = 0;
        canvas->bytes[441994] = 1;
        canvas->bytes[441995] = 6;
        canvas->bytes[441996] = 4;
        canvas->bytes[441997] = 0;
        canvas->bytes[441998] = 0;
        canvas->bytes[441999] = 0;
        canvas->bytes[442000] = 1;
        canvas->bytes[442001] = -1;
        canvas->bytes[442002] = -1;
        canvas->bytes[442003] = -1;
        // ShowWindow fills this handle when a row of the unit list is selected.
        canvas->ints[38361] = OpenWindow(canvas, &canvas->bytes[441989], 0);
    }

    internal static int MixColours(MainCanvas *canvas, int col1, int col2)
    {
        // Colours pack three bits in bits 7 to 5, three bits in bits 4 to 2 and two bits in bits 1
        // to 0, and each field is averaged separately with rounding down. For example, mixing 255
        // (7, 7, 3) with 0 gives (3, 3, 1) = 96 + 12 + 1 = 109.
        return (((col1 >> 5) + (col2 >> 5)) / 2 << 5) + (((col1 >> 2 & 7) + (col2 >> 2 & 7)) / 2 << 2) + ((col1 & 3) + (col2 & 3)) / 2;
    }

    internal static int GovernStrength(MainCanvas *canvas, int province)
    {
        // Each ProvinceBest call maximises its field independently, so the attribute and the skill
        // may come from different units.
        return (ProvinceBest(canvas, province, 96) + 8) * SkillScale(canvas, ProvinceBest(canvas, province, 112));
    }

    internal static int EconomyStrength(MainCanvas *canvas, int province)
    {
        // The scale is skill field 116. Attributes 96 and 100 each get +8 so a zero value still
        // contributes, and the product is divided by 16.
        return (ProvinceBest(canvas, province, 96) + 8) * (ProvinceBest(canvas, province, 100) + 8) * SkillScale(canvas, ProvinceBest(canvas, province, 116)) / 0x10;
    }

    internal static int DefenceStrength(MainCanvas *canvas, int province)
    {
        // For example, best field 96 of 8, field 100 of 16 and skill field 108 of 12 give 16 * 128
        // * 152 / 256 = 1216, since SkillScale(12) is 152.
        return (ProvinceBest(canvas, province, 96) + 8) * (ProvinceBest(canvas, province, 100) + 112) * SkillScale(canvas, ProvinceBest(canvas, province, 108)) / 0x100;
    }

    internal static int MarchDefenceStrength(MainCanvas *canvas, int province)
    {
        // Uses the same formula as DefenceStrength but takes its best values from MarchListBest
        // for the province instead of from the units stationed there.
        return (MarchListBest(canvas, province, 96) + 8) * (MarchListBest(canvas, province, 100) + 112) * SkillScale(canvas, MarchListBest(canvas, province, 108)) / 0x100;
    }

    internal static int AttackStrength(MainCanvas *canvas, int province)
    {
        // Uses the same formula as DefenceStrength but with attribute 92 in place of 96 and skill
        // 104 in place of 108.
        return (ProvinceBest(canvas, province, 92) + 8) * (ProvinceBest(canvas, province, 100) + 112) * SkillScale(canvas, ProvinceBest(canvas, province, 104)) / 0x100;
    }

    internal static int MarchAttackStrength(MainCanvas *canvas, int province)
    {
        // Uses the attack formula with values taken from MarchListBest.
        return (MarchListBest(canvas, province, 92) + 8) * (MarchListBest(canvas, province, 100) + 112) * SkillScale(canvas, MarchListBest(canvas, province, 104)) / 0x100;
    }

    internal static void ShowMessageLine(MainCanvas *canvas, int iMsg)
    {
        // The text state block at ints[24584 + ints[32785]] has slots 0 row, 1 column, 2 and 3
        // foreground and background colours, and 4 target window. It is pointed at the message
        // line here with colours 255 on 0.
        canvas->ints[24584 + (canvas->ints[32785] + 4)] = canvas->messageLine;
        canvas->ints[24584 + canvas->ints[32785]] = 0;
        canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
        canvas->ints[24584 + (canvas->ints[32785] + 2)] = 255;
        canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;
        // Message 30 is written first; the cursor is then set back to row 0, column 0 so iMsg is
        // written from the start of the line over it.
        WriteMessage(canvas, 30);
        canvas->ints[24584 + canvas->ints[32785]] = 0;
        canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
        WriteMessage(canvas, iMsg);
        // Raises the window's second flag, at offset 17 in the per-window flag bytes, and
        // windowsChanged, the same two marks ShowWindow sets.
        canvas->bytes[32 + (canvas->ints[24584 + (canvas->ints[32785] + 4)] + 17)] = 1;
        canvas->windowsChanged = 1;
    }

    internal static void ShowClanName(MainCanvas *canvas, int n)
    {
        // Uses the same line setup as ShowMessageLine but writes the clan name of n, six
        // characters wide, in place of a message.
        canvas->ints[24584 + (canvas->ints[32785] + 4)] = canvas->messageLine;
        canvas->ints[24584 + canvas->ints[32785]] = 0;
        canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
        canvas->ints[24584 + (canvas->ints[32785] + 2)] = 255;
        canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;
        WriteMessage(canvas, 30);
        canvas->ints[24584 + canvas->ints[32785]] = 0;
        canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
        WriteClanName(canvas, n, 6);
        canvas->bytes[32 + (canvas->ints[24584 + (canvas->ints[32785] + 4)] + 17)] = 1;
        canvas->windowsChanged = 1;
    }

    internal static void WriteClanName(MainCanvas *canvas, int iNat, int iLen)
    {
        // Clan names come from the 19-byte name table at bytes 399352, using the record index
        // ClanLeader returns; unit rows read the same table with the unit index.
        WriteString(canvas, &canvas->bytes[399352], ClanLeader(canvas, iNat, 0) * 19, iLen);
    }

    internal static void ShowWindow(MainCanvas *canvas, int iNo)
    {
        // Both per-window flags are set and windowsChanged is raised before any drawing.
        canvas->bytes[32 + iNo] = 1;
        canvas->bytes[32 + iNo + 17] = 1;
        canvas->windowsChanged = 1;

        if (iNo == canvas->dateWindow)
        {
            // The date window shows ints[32813] as four digits at row 0, column 0, followed by
            // message 33 and then message 34 + ints[32800] at column 7.
            WriteNumber(canvas, canvas->ints[32813], 4, 0, 0, 255, 0, canvas->dateWindow);
            WriteMessage(canvas, 33);
            WriteMessage(canvas, canvas->ints[32800] + 34, 0, 7, 255);
        }
    }

    internal static void ShowWindow(MainCanvas *canvas, int iNo, int iTarget, int iMode)
    {
        canvas->bytes[32 + iNo] = 1;
        canvas->bytes[32 + iNo + 17] = 1;

        canvas->windowsChanged = 1;

        // The province window and the ints[38351] window share one layout. The province window
        // uses wider fields: 6, 8 and 4 against 4, 4 and 2, and its numbers sit at column 4
        // instead of 2.
        if (iNo == canvas->ints[38351] || iNo == canvas->provinceWindow)
        {

            ClearWindow(canvas, iNo);
            int iWidth = 4;
            if (iNo == canvas->provinceWindow)
            {
                iWidth = 6;
            }
            canvas->ints[24584 + canvas->ints[32785]] = 0;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 242;
            canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;

            // Row 0 shows the name of the leader of the clan that owns iTarget; the province
            // window also gets message 66 after it.
            WriteString(canvas, &canvas->bytes[399352], ClanLeader(canvas, canvas->ints[32787 + (iTarget * 7 + 4688)], 0) * 19, iWidth);

            if (iNo == canvas->provinceWindow)
            {
                WriteMessage(canvas, 66);
            }
            iWidth = 4;
            if (iNo == canvas->provinceWindow)
            {
                iWidth = 8;
            }

            canvas->ints[24584 + canvas->ints[32785]] = 1;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 255;
            // Row 1 shows the province name from the 8-byte records at bytes 402344, indexed by
            // province.
            WriteString(canvas, &canvas->bytes[402344], iTarget * 8, iWidth);

            iWidth = 2;
            if (iNo == canvas->provinceWindow)
            {
                iWidth = 4;
            }
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 243;

            canvas->ints[24584 + canvas->ints[32785]] = 2;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
            // Rows 2 to 5 get labels 62 to 65, and the values for them are written further down.
            WriteMessage(canvas, 62, iWidth);

            canvas->ints[24584 + canvas->ints[32785]] = 3;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
            WriteMessage(canvas, 63, iWidth);

            canvas->ints[24584 + canvas->ints[32785]] = 4;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
            WriteMessage(canvas, 64, iWidth);

            canvas->ints[24584 + canvas->ints[32785]] = 5;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
            WriteMessage(canvas, 65, iWidth);

            iWidth = 3;
            int iCol = 2;
            if (iNo == canvas->provinceWindow)
            {
                iWidth = 4;
                iCol = 4;
            }

            // The level that FrontierLevels stores for the province is checked here. At level 0
            // the labels stay but no figures are shown, and the method returns at once, skipping
            // every later block.
            if (canvas->ints[32787 + (iTarget + 64680)] == 0)
            {
                return;
            }

            canvas->ints[24584 + canvas->ints[32785]] = 2;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = iCol;
            // The figures are record slots 4684 and 4685, the soldier count from ProvinceSoldiers,
            // and slot 4687, written in that order on rows 2 to 5.
            WriteNumber(canvas, canvas->ints[32787 + (iTarget * 7 + 4684)], iWidth);

            canvas->ints[24584 + canvas->ints[32785]] = 3;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = iCol;
            WriteNumber(canvas, canvas->ints[32787 + (iTarget * 7 + 4685)], iWidth);

            canvas->ints[24584 + canvas->ints[32785]] = 4;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = iCol;
            WriteNumber(canvas, ProvinceSoldiers(canvas, iTarget), iWidth);

            canvas->ints[24584 + canvas->ints[32785]] = 5;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = iCol;
            WriteNumber(canvas, canvas->ints[32787 + (iTarget * 7 + 4687)], iWidth);

        }

        if (iNo == canvas->ints[38353])
        {
            ClearWindow(canvas, canvas->ints[38353]);
            canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 252;
            for (int n4 = 0; n4 < 3; n4++)
            {
                canvas->ints[24584 + canvas->ints[32785]] = n4;
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
                WriteMessage(canvas, n4 + 59);

                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 6;
                // Rows 0 to 2 show, for the province's units, the best of fields 92, 96 and 100
                // under labels 59 to 61, in colour 252.
                WriteNumber(canvas, ProvinceBest(canvas, iTarget, n4 * 4 + 92), 2);
            }
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 254;

            for (int k4 = 0; k4 < 4; k4++)
            {
                canvas->ints[24584 + canvas->ints[32785]] = k4 + 3;
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
                WriteMessage(canvas, k4 + 115);
                WriteMessage(canvas, 76);

                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 6;
                // Rows 3 to 6 show the best of skill fields 104, 108, 112 and 116 under labels 115
                // to 118, in colour 254.
                WriteNumber(canvas, ProvinceBest(canvas, iTarget, k4 * 4 + 104), 2);
            }


        }

        if (iNo == canvas->moneyWindow)
        {
            ClearWindow(canvas, iNo);
            WriteMessage(canvas, 58, 0, 0, 242);

            // The money figure is taken from slot 28 + iTarget of the int block at 32787, six
            // digits wide.
            WriteNumber(canvas, canvas->ints[32787 + (iTarget + 28)], 6);
        }

        if (iNo == canvas->ints[38360])
        {
            // Clears a 16-bit value in the 258-byte record for iTarget at bytes 442260 before the
            // list is drawn.
            ClearWindow(canvas, iNo, (sbyte)32);
            *(short*)&canvas->bytes[442260 + iTarget * 258] = 0;

            int iCount;
            int iHasNext;
            int iTop;
            int iSel;
            int iKind;
            // ints[114822] caches the list. A value of -1 there forces a rebuild; otherwise the
            // stored list, scroll position and selection are redrawn as they are.
            if (canvas->ints[114822] == -1)
            {
                // UnitList takes bit 0 of iMode. The result is sorted first by field 108 and then
                // by field 104. Its slot 0 is the entry count.
                short* bi = SortUnitList(canvas, SortUnitList(canvas, UnitList(canvas, iMode & 1, iTarget, -1), 108), 104);
                if (iMode == 8)
                {
                    // Mode 8 drops empty units and is then treated as mode 4, so the stored kind
                    // below is 4.
                    DropEmptyUnits(canvas, bi);
                    iMode = 4;
                }

                // Copies 129 values, the count plus 128 entries, from the sorted list into the
                // cache.
                for (int s = 0; s <= 128; s++)
                {
                    canvas->ints[114822 + s] = bi[s];
                }

                // The four slots after the last entry form a trailer: slot 1 is 1 when iMode has
                // bit 4, slot 2 is the top visible row, slot 3 the selected row, and slot 4 the
                // mode. They overwrite what the copy put there.
                int iBase = canvas->ints[114822];
                if ((iMode & 4) != 0)
                {
                    canvas->ints[114822 + (iBase + 1)] = 1;
                }
                else
                {
                    canvas->ints[114822 + (iBase + 1)] = 0;
                }
                canvas->ints[114822 + (iBase + 2)] = 0;
                // Since && binds tighter than ||, row 1 is preselected when iMode is non-zero and
                // the list has entries, or when bit 4 is set. Otherwise the selection is 0, which
                // matches no row.
                if (iMode != 0 && canvas->ints[114822] > 0 || (iMode & 4) != 0)
                {
                    canvas->ints[114822 + (iBase + 3)] = 1;
                }
                else
                {
                    canvas->ints[114822 + (iBase + 3)] = 0;
                }
                canvas->ints[114822 + (iBase + 4)] = iMode;
            }

            iCount = canvas->ints[114822];
            iHasNext = canvas->ints[114822 + (iCount + 1)];
            iTop = canvas->ints[114822 + (iCount + 2)];
            iSel = canvas->ints[114822 + (iCount + 3)];
            iKind = canvas->ints[114822 + (iCount + 4)];

            canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 249;
            canvas->ints[24584 + canvas->ints[32785]] = 0;
            // Message 105 appears on the header only after scrolling down, and message 106 only
            // when more than three entries, counting the extra row, remain from the top.
            if (iTop > 0)
            {
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;
                WriteMessage(canvas, 105);
            }
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 3;
            WriteMessage(canvas, 104);
            // For example, 5 units, top 2 and the extra flag set give 5 - 2 + 1 = 4, which is
            // greater than 3, so 106 is shown.
            if (iCount - iTop + iHasNext > 3)
            {
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 8;
                WriteMessage(canvas, 106);
            }
            if (iKind == 5)
            {
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 13;
                WriteMessage(canvas, 107);
            }
            else
            {
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 12;
                WriteMessage(canvas, 115, 2);
                WriteMessage(canvas, 76, 1);
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 16;
                WriteMessage(canvas, 116, 2);
                WriteMessage(canvas, 76, 1);
            }

            // The window's height byte, at offset 3 of its flag bytes, less the header row, gives
            // the number of list lines.
            for (int n = 0; n < canvas->bytes[32 + (canvas->ints[38360] + 3)] - 1; n++)
            {
                int iRow = n + iTop + 1;
                // Bit 15 of an entry marks it, and such rows are drawn in colour 216. The low 15
                // bits hold the unit index.
                int iUnit = canvas->ints[114822 + iRow] & 32767;
                if ((canvas->ints[114822 + iRow] & 32768) != 0)
                {
                    canvas->ints[24584 + (canvas->ints[32785] + 2)] = 216;
                }
                else
                {
                    // Unmarked rows alternate colours: even rows get 251 and odd rows get 255.
                    canvas->ints[24584 + (canvas->ints[32785] + 2)] = (iRow & 1) * 4 + 251;
                }
                canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;
                canvas->ints[24584 + canvas->ints[32785]] = n + 1;
                canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;

                // Past the last unit the extra row, message 89, is drawn only when the trailer
                // flag is set, and the loop ends either way.
                if (iCount < iRow)
                {
                    if (iHasNext != 0)
                    {
                        if (iSel == iRow)
                        {
                            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 0;
                            canvas->ints[24584 + (canvas->ints[32785] + 3)] = 255;
                        }
                        WriteMessage(canvas, 89);
                    }
                    break;
                }

                // The unit's name is read as 6 characters, then 4 characters starting at offset 6
                // of its 19-byte record.
                WriteString(canvas, &canvas->bytes[399352], iUnit * 19, 6);
                WriteString(canvas, &canvas->bytes[399352], iUnit * 19 + 6, 4);
                // Kind 5 shows the unit's province name; other kinds show skills 104 and 108 under
                // the header labels 115 and 116.
                if (iKind == 5)
                {
                    canvas->ints[24584 + (canvas->ints[32785] + 1)] = 11;
                    WriteString(canvas, &canvas->bytes[402344], UnitField(canvas, iUnit, 136) * 8, 8);
                }
                else
                {
                    canvas->ints[24584 + (canvas->ints[32785] + 1)] = 12;
                    WriteNumber(canvas, UnitField(canvas, iUnit, 104), 2);
                    canvas->ints[24584 + (canvas->ints[32785] + 1)] = 16;
                    WriteNumber(canvas, UnitField(canvas, iUnit, 108), 2);
                }
                // The selected row gets foreground 0 on 255, unless it is a marked row, which
                // keeps 216. The details window is then drawn for that unit.
                if (iSel == iRow)
                {
                    if (canvas->ints[24584 + (canvas->ints[32785] + 2)] != 216)
                    {
                        canvas->ints[24584 + (canvas->ints[32785] + 2)] = 0;
                    }
                    SetLineColours(canvas, canvas->ints[24584 + (canvas->ints[32785] + 2)], 255, n + 1, 0, 0);
                    ShowWindow(canvas, canvas->ints[38361], iUnit, 0);
                    // The nested ShowWindow draws into the details window, so the output window is
                    // set back to the list for the remaining rows.
                    canvas->ints[24584 + (canvas->ints[32785] + 4)] = iNo;
                }
            }
        }

        // The unit's values
        if (iNo == canvas->ints[38361])
        {
            ClearWindow(canvas, iNo, (sbyte)32);
            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 255;
            canvas->ints[24584 + (canvas->ints[32785] + 3)] = 0;

            canvas->ints[24584 + canvas->ints[32785]] = 0;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;

            // Row 0 shows the unit's province name, then message 64 and field 144 at column 9.
            WriteString(canvas, &canvas->bytes[402344], UnitField(canvas, iTarget, 136) * 8, 8);
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 9;

            WriteMessage(canvas, 64, 4);
            WriteNumber(canvas, UnitField(canvas, iTarget, 144), 2);

            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 252;
            canvas->ints[24584 + canvas->ints[32785]] = 1;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;

            // Row 1 starts with ints[32813], the value the date window prints, minus the unit's
            // field 80, followed by message 124 and attributes 92, 96 and 100 in colour 252.
            WriteNumber(canvas, canvas->ints[32813] - UnitField(canvas, iTarget, 80), 0);
            WriteMessage(canvas, 124);

            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 5;
            WriteMessage(canvas, 59, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 92), 0);

            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 10;
            WriteMessage(canvas, 60, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 96), 0);

            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 15;
            WriteMessage(canvas, 61, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 100), 0);

            canvas->ints[24584 + (canvas->ints[32785] + 2)] = 254;
            canvas->ints[24584 + canvas->ints[32785]] = 2;
            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 0;

            // Row 2 shows skills 104 to 116 under labels 115 to 118 in colour 254, five columns
            // apart.
            WriteMessage(canvas, 115, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 104), 0);

            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 5;
            WriteMessage(canvas, 116, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 108), 0);

            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 10;
            WriteMessage(canvas, 117, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 112), 0);

            canvas->ints[24584 + (canvas->ints[32785] + 1)] = 15;
            WriteMessage(canvas, 118, 2);
            WriteNumber(canvas, UnitField(canvas, iTarget, 116), 0);
        }
    }

    internal static void ShowProvince(MainCanvas *canvas, int province)
    {
        // A negative province blanks both province windows. Otherwise only the ints[38351] window
        // is redrawn, and the ints[38353] window keeps its content.
        if (province < 0)
        {
            ClearWindow(canvas, canvas->ints[38353]);
            ClearWindow(canvas, canvas->ints[38351]);
        }
        else
        {
            ShowWindow(canvas, canvas->ints[38351], province, 0);
        }
    }

    internal static int SkillScale(MainCanvas *canvas, int n)
    {
        int m4 = 0;
        // The low two bits pick a base of 152, 180, 214 or 255, each about 19% above the last, so
        // four steps of n double the scale.
        switch (n & 3)
        {
            case 0:
                m4 = 152;
                break;
            case 1:
                m4 = 180;
                break;
            case 2:
                m4 = 214;
                break;
            case 3:
                m4 = 255;
                break;
        }
        // n >> 2 sets the power of two, and n from 12 to 15 leaves the base unshifted. For
        // example, n = 0 gives 152 >> 3 = 19, n = 13 gives 180, and n = 16 gives 152 << 1 = 304.
        int d = 3 - (n >> 2);
        int result;
        if (d < 0)
        {
            result = m4 << -d;
        }
        else
        {
            result = m4 >> d;
        }
        return result;
    }

    internal static void ScalePointer(MainCanvas *canvas, int y, int x)
    {
        // A zero y or x leaves the values and the flag untouched, so no division by zero occurs.
        // Multiplying before dividing keeps precision: 100 * 480 / 240 = 200.
        if ((y != 0) && (x != 0))
        {
            canvas->ints[38331] = canvas->ints[38331] * getHeight() / y;
            canvas->ints[38332] = canvas->ints[38332] * getWidth() / x;
            canvas->ints[38337] = 1;
        }
    }
    internal static void MarkBorders(MainCanvas *canvas)
    {
        // The first pass works on the 80 by 140 grid and looks only at cells whose map byte is -3
        // or -5. It marks them 2 where the four province slots of the cell belong to different
        // clans and 0 otherwise.
        for (int j = 0; j < 80; j++)
        {
            for (int k = 0; k < 140; k++)
            {
                if ((canvas->bytes[402873 + j * 140 + 26492 + k] != -3) && (canvas->bytes[402873 + j * 140 + 26492 + k] != -5))
                {
                    continue;
                }
                // l stops at the first of slots 1 to 3 whose clan differs from slot 0's. l = 4
                // means all four slots share one clan.
                int l = 1;
                for (; l < 4; l++)
                {
                    if (canvas->ints[32787 + (canvas->ints[32787 + ((j * 140 * 4) + 8584 + (k * 4))] * 7 + 4688)] != canvas->ints[32787 + (canvas->ints[32787 + ((j * 140 * 4) + 8584 + (k * 4) + l)] * 7 + 4688)])
                    {
                        break;
                    }
                }
                // A differing slot that holds a negative province index also gives 0, so only real
                // provinces of different clans make a 2.
                if (l == 4 || canvas->ints[32787 + ((j * 140 * 4) + 8584 + (k * 4) + l)] < 0)
                {
                    canvas->ints[32787 + ((j * 140) + 53384 + k)] = 0;
                }
                else
                {
                    canvas->ints[32787 + ((j * 140) + 53384 + k)] = 2;
                }
            }
        }

        for (int j = 0; j < 80; j++)
        {
            for (int k = 0; k < 140; k++)
            {
                // The second pass sees only odd values, which the first pass never writes, so it
                // touches only cells it skipped.
                if ((canvas->ints[32787 + ((j * 140) + 53384 + k)] & 1) == 0)
                {
                    continue;
                }

                int n = 0;
                int l;
                // Searches the 3 by 3 neighbourhood and skips positions outside the grid. A break
                // leaves n below 2, so n and l both reach 2 only when no neighbour is marked 2.
                for (l = -1; l <= 1; l++)
                {
                    for (n = -1; n <= 1; n++)
                    {
                        int o;
                        int ci = (j + l);
                        o = (k + n);
                        if (ci < 0 || ci >= 80 || o < 0 || o >= 140)
                        {
                            continue;
                        }
                        if (canvas->ints[32787 + ((ci * 140) + 53384 + o)] == 2)
                        {
                            break;
                        }
                    }
                    if (n != 2)
                    {
                        break;
                    }
                }
                // Cells with no marked neighbour become 3, and cells next to a clan border become
                // 1.
                if (n == 2 && l == 2)
                {
                    canvas->ints[32787 + ((j * 140) + 53384 + k)] = 3;
                }
                else
                {
                    canvas->ints[32787 + ((j * 140) + 53384 + k)] = 1;
                }
            }
        }
    }

    internal static void FrontierLevels(MainCanvas *canvas, int iLevel)
    {
        int j;
        // Provinces of clan ints[32794] get level 3 and all others get iLevel. Spreading below
        // happens only into level 0, so only iLevel 0 lets it change anything.
        for (j = 0; j < 66; j++)
        {
            if (canvas->ints[32787 + (j * 7 + 4688)] == canvas->ints[32794])
            {
                canvas->ints[32787 + (j + 64680)] = 3;
            }
            else
            {
                canvas->ints[32787 + (j + 64680)] = iLevel;
            }
        }

        // Pass 2 gives level 2 to level-0 neighbours of level-3 provinces. Pass 1 then gives level
        // 1 to level-0 neighbours of those. For example, A owned, B next to A and C next to B end
        // at 3, 2 and 1, and everything farther stays 0.
        for (int i = 2; i > 0; i--)
        {
            for (j = 0; j < 66; j++)
            {
                if (canvas->ints[32787 + (j + 64680)] != i + 1)
                {
                    continue;
                }
                int n;
                for (n = 0; n < 6; n++)
                {
                    // Neighbour lists end at -1. A neighbour is raised only from level 0, so a
                    // province keeps the first level it receives.
                    int d = canvas->ints[32787 + (j * 6 + 5585 + n)];
                    if (d != -1)
                    {
                        if (canvas->ints[32787 + (d + 64680)] == 0)
                        {
                            canvas->ints[32787 + (d + 64680)] = i;
                        }
                        continue;
                    }
                    break;
                }
            }
        }
    }
}
