unsafe internal partial class Module1
{
    // 接続チェック
    internal static int lv(MainCanvas *c, int iFrom, int iTo)
    {
        int[] n = { 0 };
        int result = 0;
        n = mf(c, iFrom);
        if ((n[iTo] > 0) && (n[iTo] <= 65))
        {
            result = 1;
        }

        return result;
    }

    //文明の数値取得
    internal static int lw(MainCanvas *c, int iCou, int iOfs)
    {
        int n;
        int result = 0;
        for (n = 0; n < 128; n++)
        {
            if ((iCou == li(c, n, 136)) && (result < li(c, n, iOfs)))
            {
                result = li(c, n, iOfs);
            }
        }
        return result;
    }

    internal static byte lx(MainCanvas *c, int iArea, int iOther)
    {
        int n;
        int s = 0;
        for (n = 0; n < 6; n++)
        {
            s = c->msn[32787 + (iArea * 6 + 5585 + n)];
            if (s == iOther)
            {
                break;
            }
        }
        byte result;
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

    internal static byte ly(MainCanvas *c, int iArea)
    {
        int n;
        for (n = 0; n < 48; n++)
        {
            if (c->msn[32787 + (iArea * 48 + 2380 + n)] == 6)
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

    internal static byte lz(MainCanvas *c, int i)
    {
        byte result;
        if (ls(c, c->msn[32787 + (i * 7 + 4688)]) == i)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal static int mb(MainCanvas* c, int iArea)
    {
        int n = (mk(c, iArea) * c->msn[32787 + (iArea * 7 + 4690)] * (gp(c, 32) + 32) / (c->msn[32787 + (iArea * 7 + 4684)] + 8) + 96) / 128;
        int result;
        if (n < 999 - c->msn[32787 + (iArea * 7 + 4684)])
        {
            result = n;
        }
        else
        {
            result = 999 - c->msn[32787 + (iArea * 7 + 4684)];
        }
        return result;
    }

    internal static void me(MainCanvas* c, int iPos, int iSign, int n)
    {
    }

    internal static int[] mf(MainCanvas *c, int iOrigin)
    {
        int[] dist = new int[66];
        TUS.memset(dist, 66, 66);
        dist[iOrigin] = 0;
        int n;
        int r = c->msn[32787 + (iOrigin * 7 + 4688)];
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
                    int d = c->msn[32787 + (i * 6 + 5585 + j)];
                    if (d != -1)
                    {
                        if ((c->msn[32787 + (d * 7 + 4688)] == r) && (dist[d] > n+1))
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
            if (changed == 0)
            {
                break;
            }
        }
        return dist;
    }

    internal static void mg(MainCanvas *c)
    {
        c->ss[441989] = 1;
        c->ss[441990] = -128;
        c->ss[441991] = (sbyte)(c->msn[32804] * 2 + 4);
        c->ss[441992] = 19;
        c->ss[441993] = 0;
        c->ss[441994] = 1;
        c->ss[441995] = 6;
        c->ss[441996] = 4;
        c->ss[441997] = 0;
        c->ss[441998] = 0;
        c->ss[441999] = 0;
        c->ss[442000] = 1;
        c->ss[442001] = -1;
        c->ss[442002] = -1;
        c->ss[442003] = -1;
        c->msn[38360] = jc(c, &c->ss[441989], 0);

        c->ss[441989] = (sbyte)(c->msn[32804] * 7 + 58);
        c->ss[441990] = -128;
        c->ss[441991] = 3;
        c->ss[441992] = 19;
        c->ss[441993] = 0;
        c->ss[441994] = 1;
        c->ss[441995] = 6;
        c->ss[441996] = 4;
        c->ss[441997] = 0;
        c->ss[441998] = 0;
        c->ss[441999] = 0;
        c->ss[442000] = 1;
        c->ss[442001] = -1;
        c->ss[442002] = -1;
        c->ss[442003] = -1;
        c->msn[38361] = jc(c, &c->ss[441989], 0);
    }

    internal static int mh(MainCanvas *c, int col1, int col2)
    {
        int n;
        n = (((col1 >> 5) + (col2 >> 5)) / 2 << 5) + (((col1 >> 2 & 7) + (col2 >> 2 & 7)) / 2 << 2) + ((col1 & 3) + (col2 & 3)) / 2;
        return n;
    }

    internal static int mj(MainCanvas *c, int iCou)
    {
        int n;
        n = (lw(c, iCou, 96) + 8) * mv(c, lw(c, iCou, 112));
        return n;
    }

    internal static int mk(MainCanvas *c, int iCou)
    {
        int n;
        n = (lw(c, iCou, 96) + 8) * (lw(c, iCou, 100) + 8) * mv(c, lw(c, iCou, 116)) / 0x10;
        return n;
    }

    internal static int ml(MainCanvas *c, int iCou)
    {
        int n;
        n = (lw(c, iCou, 96) + 8) * (lw(c, iCou, 100) + 112) * mv(c, lw(c, iCou, 108)) / 0x100;
        return n;
    }

    internal static int mm(MainCanvas *c, int iCou)
    {
        int n;
        n = (lt(c, iCou, 96) + 8) * (lt(c, iCou, 100) + 112) * mv(c, lt(c, iCou, 108)) / 0x100;
        return n;
    }

    internal static int mn(MainCanvas *c, int iCou)
    {
        int n;
        n = (lw(c, iCou, 92) + 8) * (lw(c, iCou, 100) + 112) * mv(c, lw(c, iCou, 104)) / 0x100;
        return n;
    }

    internal static int mo(MainCanvas *c, int iCou)
    {
        int n;
        n = (lt(c, iCou, 92) + 8) * (lt(c, iCou, 100) + 112) * mv(c, lt(c, iCou, 104)) / 0x100;
        return n;
    }

    internal static void mp(MainCanvas *c, int iMsg)
    {
        c->msn[24584 + (c->msn[32785] + 4)] = c->msn[38358];
        c->msn[24584 + c->msn[32785]] = 0;
        c->msn[24584 + (c->msn[32785] + 1)] = 0;
        c->msn[24584 + (c->msn[32785] + 2)] = 255;
        c->msn[24584 + (c->msn[32785] + 3)] = 0;
        ni(c, 30);
        c->msn[24584 + c->msn[32785]] = 0;
        c->msn[24584 + (c->msn[32785] + 1)] = 0;
        ni(c, iMsg);
        c->ss[32 + (c->msn[24584 + (c->msn[32785] + 4)] + 17)] = 1;
        c->msn[38339] = 1;
    }

    internal static void mq(MainCanvas *c, int n)
    {
        c->msn[24584 + (c->msn[32785] + 4)] = c->msn[38358];
        c->msn[24584 + c->msn[32785]] = 0;
        c->msn[24584 + (c->msn[32785] + 1)] = 0;
        c->msn[24584 + (c->msn[32785] + 2)] = 255;
        c->msn[24584 + (c->msn[32785] + 3)] = 0;
        ni(c, 30);
        c->msn[24584 + c->msn[32785]] = 0;
        c->msn[24584 + (c->msn[32785] + 1)] = 0;
        mr(c, n, 6);
        c->ss[32 + (c->msn[24584 + (c->msn[32785] + 4)] + 17)] = 1;
        c->msn[38339] = 1;
    }

    internal static void mr(MainCanvas *c, int iNat, int iLen)
    {
        iz(c, &c->ss[399352], lm(c, iNat, 0) * 19, iLen);
    }

    internal static void ms(MainCanvas *c, int iNo)
    {
        c->ss[32 + iNo] = 1;
        c->ss[32 + iNo + 17] = 1;
        c->msn[38339] = 1;

        if (iNo == c->msn[38364])
        {
            ja(c, c->msn[32813], 4, 0, 0, 255, 0, c->msn[38364]);
            ni(c, 33);
            ni(c, c->msn[32800] + 34, 0, 7, 255);
        }
    }

    internal static void ms(MainCanvas *c, int iNo, int iTarget, int iMode)
    {
        c->ss[32 + iNo] = 1;
        c->ss[32 + iNo + 17] = 1;

        c->msn[38339] = 1;

        if (iNo == c->msn[38351] || iNo == c->msn[38352])
        {

            id(c, iNo);
            int iWidth = 4;
            if (iNo == c->msn[38352])
            {
                iWidth = 6;
            }
            c->msn[24584 + c->msn[32785]] = 0;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;
            c->msn[24584 + (c->msn[32785] + 2)] = 242;
            c->msn[24584 + (c->msn[32785] + 3)] = 0;

            iz(c, &c->ss[399352], lm(c, c->msn[32787 + (iTarget * 7 + 4688)], 0) * 19, iWidth);

            if (iNo == c->msn[38352])
            {
                ni(c, 66);
            }
            iWidth = 4;
            if (iNo == c->msn[38352])
            {
                iWidth = 8;
            }

            c->msn[24584 + c->msn[32785]] = 1;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;
            c->msn[24584 + (c->msn[32785] + 2)] = 255;
            iz(c, &c->ss[402344], iTarget * 8, iWidth);

            iWidth = 2;
            if (iNo == c->msn[38352])
            {
                iWidth = 4;
            }
            c->msn[24584 + (c->msn[32785] + 2)] = 243;

            c->msn[24584 + c->msn[32785]] = 2;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;
            ni(c, 62, iWidth);

            c->msn[24584 + c->msn[32785]] = 3;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;
            ni(c, 63, iWidth);

            c->msn[24584 + c->msn[32785]] = 4;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;
            ni(c, 64, iWidth);

            c->msn[24584 + c->msn[32785]] = 5;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;
            ni(c, 65, iWidth);

            iWidth = 3;
            int iCol = 2;
            if (iNo == c->msn[38352])
            {
                iWidth = 4;
                iCol = 4;
            }

            if (c->msn[32787 + (iTarget + 64680)] == 0)
            {
                return;
            }

            c->msn[24584 + c->msn[32785]] = 2;
            c->msn[24584 + (c->msn[32785] + 1)] = iCol;
            ja(c, c->msn[32787 + (iTarget * 7 + 4684)], iWidth);

            c->msn[24584 + c->msn[32785]] = 3;
            c->msn[24584 + (c->msn[32785] + 1)] = iCol;
            ja(c, c->msn[32787 + (iTarget * 7 + 4685)], iWidth);

            c->msn[24584 + c->msn[32785]] = 4;
            c->msn[24584 + (c->msn[32785] + 1)] = iCol;
            ja(c, ln(c, iTarget), iWidth);

            c->msn[24584 + c->msn[32785]] = 5;
            c->msn[24584 + (c->msn[32785] + 1)] = iCol;
            ja(c, c->msn[32787 + (iTarget * 7 + 4687)], iWidth);

        }

        if (iNo == c->msn[38353])
        {
            id(c, c->msn[38353]);
            c->msn[24584 + (c->msn[32785] + 3)] = 0;
            c->msn[24584 + (c->msn[32785] + 2)] = 252;
            for (int n4 = 0; n4 < 3; n4++)
            {
                c->msn[24584 + c->msn[32785]] = n4;
                c->msn[24584 + (c->msn[32785] + 1)] = 0;
                ni(c, n4 + 59);

                c->msn[24584 + (c->msn[32785] + 1)] = 6;
                ja(c, lw(c, iTarget, n4 * 4 + 92), 2);
            }
            c->msn[24584 + (c->msn[32785] + 2)] = 254;

            for (int k4 = 0; k4 < 4; k4++)
            {
                c->msn[24584 + c->msn[32785]] = k4 + 3;
                c->msn[24584 + (c->msn[32785] + 1)] = 0;
                ni(c, k4 + 115);
                ni(c, 76);

                c->msn[24584 + (c->msn[32785] + 1)] = 6;
                ja(c, lw(c, iTarget, k4 * 4 + 104), 2);
            }


        }

        if (iNo == c->msn[38359])
        {
            id(c, iNo);
            ni(c, 58, 0, 0, 242);

            ja(c, c->msn[32787 + (iTarget + 28)], 6);
        }

        if (iNo == c->msn[38360])
        {
            id(c, iNo, (sbyte)32);
            *(short*)&c->ss[442260 + iTarget * 258] = 0;

            int iCount;
            int iHasNext;
            int iTop;
            int iSel;
            int iKind;
            if (c->msn[114822] == -1)
            {
                short* bi = nk(c, nk(c, lj(c, iMode & 1, iTarget, -1), 108), 104);
                if (iMode == 8)
                {
                    lg(c, bi);
                    iMode = 4;
                }

                for (int s = 0; s <= 128; s++)
                {
                    c->msn[114822 + s] = bi[s];
                }

                int iBase = c->msn[114822];
                if ((iMode & 4) != 0)
                {
                    c->msn[114822 + (iBase + 1)] = 1;
                }
                else
                {
                    c->msn[114822 + (iBase + 1)] = 0;
                }
                c->msn[114822 + (iBase + 2)] = 0;
                if (iMode != 0 && c->msn[114822] > 0 || (iMode & 4) != 0)
                {
                    c->msn[114822 + (iBase + 3)] = 1;
                }
                else
                {
                    c->msn[114822 + (iBase + 3)] = 0;
                }
                c->msn[114822 + (iBase + 4)] = iMode;
            }

            iCount = c->msn[114822];
            iHasNext = c->msn[114822 + (iCount + 1)];
            iTop = c->msn[114822 + (iCount + 2)];
            iSel = c->msn[114822 + (iCount + 3)];
            iKind = c->msn[114822 + (iCount + 4)];

            c->msn[24584 + (c->msn[32785] + 3)] = 0;
            c->msn[24584 + (c->msn[32785] + 2)] = 249;
            c->msn[24584 + c->msn[32785]] = 0;
            if (iTop > 0)
            {
                c->msn[24584 + (c->msn[32785] + 1)] = 0;
                ni(c, 105);
            }
            c->msn[24584 + (c->msn[32785] + 1)] = 3;
            ni(c, 104);
            if (iCount - iTop + iHasNext > 3)
            {
                c->msn[24584 + (c->msn[32785] + 1)] = 8;
                ni(c, 106);
            }
            if (iKind == 5)
            {
                c->msn[24584 + (c->msn[32785] + 1)] = 13;
                ni(c, 107);
            }
            else
            {
                c->msn[24584 + (c->msn[32785] + 1)] = 12;
                ni(c, 115, 2);
                ni(c, 76, 1);
                c->msn[24584 + (c->msn[32785] + 1)] = 16;
                ni(c, 116, 2);
                ni(c, 76, 1);
            }

            for (int n = 0; n < c->ss[32 + (c->msn[38360] + 3)] - 1; n++)
            {
                int iRow = n + iTop + 1;
                int iUnit = c->msn[114822 + iRow] & 32767;
                if ((c->msn[114822 + iRow] & 32768) != 0)
                {
                    c->msn[24584 + (c->msn[32785] + 2)] = 216;
                }
                else
                {
                    c->msn[24584 + (c->msn[32785] + 2)] = (iRow & 1) * 4 + 251;
                }
                c->msn[24584 + (c->msn[32785] + 3)] = 0;
                c->msn[24584 + c->msn[32785]] = n + 1;
                c->msn[24584 + (c->msn[32785] + 1)] = 0;

                if (iCount < iRow)
                {
                    if (iHasNext != 0)
                    {
                        if (iSel == iRow)
                        {
                            c->msn[24584 + (c->msn[32785] + 2)] = 0;
                            c->msn[24584 + (c->msn[32785] + 3)] = 255;
                        }
                        ni(c, 89);
                    }
                    break;
                }

                iz(c, &c->ss[399352], iUnit * 19, 6);
                iz(c, &c->ss[399352], iUnit * 19 + 6, 4);
                if (iKind == 5)
                {
                    c->msn[24584 + (c->msn[32785] + 1)] = 11;
                    iz(c, &c->ss[402344], li(c, iUnit, 136) * 8, 8);
                }
                else
                {
                    c->msn[24584 + (c->msn[32785] + 1)] = 12;
                    ja(c, li(c, iUnit, 104), 2);
                    c->msn[24584 + (c->msn[32785] + 1)] = 16;
                    ja(c, li(c, iUnit, 108), 2);
                }
                if (iSel == iRow)
                {
                    if (c->msn[24584 + (c->msn[32785] + 2)] != 216)
                    {
                        c->msn[24584 + (c->msn[32785] + 2)] = 0;
                    }
                    iy(c, c->msn[24584 + (c->msn[32785] + 2)], 255, n + 1, 0, 0);
                    ms(c, c->msn[38361], iUnit, 0);
                    c->msn[24584 + (c->msn[32785] + 4)] = iNo;
                }
            }
        }

        // 兵士数値
        if (iNo == c->msn[38361])
        {
            id(c, iNo, (sbyte)32);
            c->msn[24584 + (c->msn[32785] + 2)] = 255;
            c->msn[24584 + (c->msn[32785] + 3)] = 0;

            c->msn[24584 + c->msn[32785]] = 0;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;

            iz(c, &c->ss[402344], li(c, iTarget, 136) * 8, 8);
            c->msn[24584 + (c->msn[32785] + 1)] = 9;

            ni(c, 64, 4);
            ja(c, li(c, iTarget, 144), 2);

            c->msn[24584 + (c->msn[32785] + 2)] = 252;
            c->msn[24584 + c->msn[32785]] = 1;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;

            ja(c, c->msn[32813] - li(c, iTarget, 80), 0);
            ni(c, 124);

            c->msn[24584 + (c->msn[32785] + 1)] = 5;
            ni(c, 59, 2);
            ja(c, li(c, iTarget, 92), 0);

            c->msn[24584 + (c->msn[32785] + 1)] = 10;
            ni(c, 60, 2);
            ja(c, li(c, iTarget, 96), 0);

            c->msn[24584 + (c->msn[32785] + 1)] = 15;
            ni(c, 61, 2);
            ja(c, li(c, iTarget, 100), 0);

            c->msn[24584 + (c->msn[32785] + 2)] = 254;
            c->msn[24584 + c->msn[32785]] = 2;
            c->msn[24584 + (c->msn[32785] + 1)] = 0;

            ni(c, 115, 2);
            ja(c, li(c, iTarget, 104), 0);

            c->msn[24584 + (c->msn[32785] + 1)] = 5;
            ni(c, 116, 2);
            ja(c, li(c, iTarget, 108), 0);

            c->msn[24584 + (c->msn[32785] + 1)] = 10;
            ni(c, 117, 2);
            ja(c, li(c, iTarget, 112), 0);

            c->msn[24584 + (c->msn[32785] + 1)] = 15;
            ni(c, 118, 2);
            ja(c, li(c, iTarget, 116), 0);
        }
    }

    internal static void mt(MainCanvas *c, int iCou)
    {
        if (iCou < 0)
        {
            id(c, c->msn[38353]);
            id(c, c->msn[38351]);
        }
        else
        {
            ms(c, c->msn[38351], iCou, 0);
        }
    }

    internal static int mv(MainCanvas *c, int n)
    {
        int m4 = 0;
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

    internal static void mw(MainCanvas *c, int y, int x)
    {
        if ((y != 0) && (x != 0))
        {
            c->msn[38331] = c->msn[38331] * getHeight() / y;
            c->msn[38332] = c->msn[38332] * getWidth() / x;
            c->msn[38337] = 1;
        }
    }
    internal static void mx(MainCanvas *c)
    {
        for (int j = 0; j < 80; j++)
        {
            for (int k = 0; k < 140; k++)
            {
                if ((c->ss[402873 + j * 140 + 26492 + k] != -3) && (c->ss[402873 + j * 140 + 26492 + k] != -5))
                {
                    continue;
                }
                int l = 1;
                for (; l < 4; l++)
                {
                    if (c->msn[32787 + (c->msn[32787 + ((j * 140 * 4) + 8584 + (k * 4))] * 7 + 4688)] != c->msn[32787 + (c->msn[32787 + ((j * 140 * 4) + 8584 + (k * 4) + l)] * 7 + 4688)])
                    {
                        break;
                    }
                }
                if (l == 4 || c->msn[32787 + ((j * 140 * 4) + 8584 + (k * 4) + l)] < 0)
                {
                    c->msn[32787 + ((j * 140) + 53384 + k)] = 0;
                }
                else
                {
                    c->msn[32787 + ((j * 140) + 53384 + k)] = 2;
                }
            }
        }

        for (int j = 0; j < 80; j++)
        {
            for (int k = 0; k < 140; k++)
            {
                if ((c->msn[32787 + ((j * 140) + 53384 + k)] & 1) == 0)
                {
                    continue;
                }

                int n = 0;
                int l;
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
                        if (c->msn[32787 + ((ci * 140) + 53384 + o)] == 2)
                        {
                            break;
                        }
                    }
                    if (n != 2)
                    {
                        break;
                    }
                }
                if (n == 2 && l == 2)
                {
                    c->msn[32787 + ((j * 140) + 53384 + k)] = 3;
                }
                else
                {
                    c->msn[32787 + ((j * 140) + 53384 + k)] = 1;
                }
            }
        }
    }

    internal static void my(MainCanvas *c, int iLevel)
    {
        int j;
        for (j = 0; j < 66; j++)
        {
            if (c->msn[32787 + (j * 7 + 4688)] == c->msn[32794])
            {
                c->msn[32787 + (j + 64680)] = 3;
            }
            else
            {
                c->msn[32787 + (j + 64680)] = iLevel;
            }
        }

        for (int i = 2; i > 0; i--)
        {
            for (j = 0; j < 66; j++)
            {
                if (c->msn[32787 + (j + 64680)] != i + 1)
                {
                    continue;
                }
                int n;
                for (n = 0; n < 6; n++)
                {
                    int d = c->msn[32787 + (j * 6 + 5585 + n)];
                    if (d != -1)
                    {
                        if (c->msn[32787 + (d + 64680)] == 0)
                        {
                            c->msn[32787 + (d + 64680)] = i;
                        }
                        continue;
                    }
                    break;
                }
            }
        }
    }
}
