using System;

internal partial class Module1
{
	internal static unsafe int ka(MainCanvas* c, int func, int a, int b)
	{
		int g = 0, h = 0, i = 0, l = 0, n = 0, p = 0, r = 0, s = 0, t = 0, v = 0, w = 0, x = 0, y = 0, ai = 0, bc = 0, bt = 0, by = 0;
		if (func == 0)
		{
			{
				var ddg = 0;
				for (v = 0; v < 6 && c->TUJ_gu_a[a*6+5585+v] != -1; v = v + 1)
				{
					if (c->TUJ_gu_a[a*6+5585+v] == b)
					{
						ddg = 1;
						break;
					}
				}
				h = ddg;
			}
		}
		else if (func == 1)
		{
			for (p = 0; p < 66; p = p + 1)
			{
				if (c->TUJ_mbr[p*7+4688] == b)
				{
					if (a == 0)
					{
						n = n + 1;
					}
					else if (a == 1)
					{
						n = n + c->TUJ_mbr[p*7+4684];
					}
					else
					{
						n = n + ln(c, p);
					}
				}
			}
			h = n;
		}
		else if (func == 2)
		{
			if (a == 2)
			{
				i = li(c, b, 136);
				if (999 - ln(c, i) < 99 - li(c, b, 144))
				{
					by = 999 - ln(c, i);
				}
				else
				{
					by = 99 - li(c, b, 144);
				}
				if (c->TUJ_tech_a[c->TUJ_mbr[i*7+4688]+28] / 5 < by)
				{
					bt = c->TUJ_tech_a[c->TUJ_mbr[i*7+4688]+28] / 5;
				}
				else
				{
					if (999 - ln(c, i) < 99 - li(c, b, 144))
					{
						{
							var ck = 999 - ln(c, i);
							bt = ck;
						}
					}
					else
					{
						{
							var fg = 99 - li(c, b, 144);
							bt = fg;
						}
					}
				}
				if (99 < bt)
				{
					bc = 99;
				}
				else
				{
					if (999 - ln(c, i) < 99 - li(c, b, 144))
					{
						ai = 999 - ln(c, i);
					}
					else
					{
						ai = 99 - li(c, b, 144);
					}
					if (c->TUJ_tech_a[c->TUJ_mbr[i*7+4688]+28] / 5 < ai)
					{
						{
							var bc2 = c->TUJ_tech_a[c->TUJ_mbr[i*7+4688]+28] / 5;
							ai = bc2;
						}
					}
					else
					{
						if (999 - ln(c, i) < 99 - li(c, b, 144))
						{
							{
								var ia = 999 - ln(c, i);
								ai = ia;
							}
						}
						else
						{
							{
								var ft = 99 - li(c, b, 144);
								ai = ft;
							}
						}
					}
					bc = ai;
				}
				h = bc;
			}
			else if (ln(c, b) == 0 || c->TUJ_mbr[b*7+4687] >= 50)
			{
				h = 0;
			}
			else
			{
				if (50 - c->TUJ_mbr[b*7+4687] < c->TUJ_tech_a[c->TUJ_mbr[b*7+4688]+28]*6/ln(c, b))
				{
					{
						var dr = 50 - c->TUJ_mbr[b*7+4687];
						h = dr;
					}
				}
				else
				{
					{
						var fw = c->TUJ_tech_a[c->TUJ_mbr[b*7+4688]+28]*6/ln(c, b);
						h = fw;
					}
				}
			}
		}
		else if (func == 3)
		{
			if (a == 2)
			{
				h = 5;
			}
			else if (a == 3)
			{
				h = 5;
			}
			else if (a == 10)
			{
				h = 20;
			}
			else if (a == 5)
			{
				h = 10;
			}
			else
			{
				h = c->TUJ_mbr[b*7+4685] / 2;
			}
		}
		else if (func == 4)
		{
			h = mn(c, a) * ln(c, a) * c->TUJ_mbr[a*7+4687];
		}
		else
		{
			if (func == 5)
			{
				c->TUJ_bAUTO_ZOKUSEI = 1;
				c->TUJ_init_now = 1;
				c->TUJ_atai_a[c->TUJ_hTYPE_SEL] = 0;
				c->TUJ_atai_a[c->TUJ_hAI_SENGUN] = 1;
				c->TUJ_atai_a[c->TUJ_hFI_KOUBUN] = 1;
				c->TUJ_atai_a[c->TUJ_hAI_TURIKANE] = 0;
				c->TUJ_atai_a[c->TUJ_hMAX_TEIZEI] = 0;
				c->TUJ_atai_a[c->TUJ_hBITS_ZOKUSEI] = 1;
				ms(c, c->TUJ_hBITS_ZOKUSEI, a, 0);
				ms(c, c->TUJ_hAI_SENGUN);
				ms(c, c->TUJ_hFI_KOUBUN, c->TUJ_mbr[a*7+4688], 0);
				c->TUJ_NewData = 1;
			}
			if (func == 8)
			{
				l = 0;
				w = c->TUJ_mbr[b*7+4688];
				if (a == 0)
				{
					for (g = 0; g < 6 && c->TUJ_gu_a[b*6+5585+g] != -1; g = g + 1)
					{
						y = c->TUJ_mbr[c->TUJ_gu_a[b*6+5585+g]*7+4688];
						if (w != y && c->TUJ_hihai[w*48+2380+y] < 8)
						{
							l = l + 1;
						}
					}
					h = l;
				}
				else
				{
					t = -1;
					var levels = c->TUJ_tech_a[c->TUJ_mbr[b*7+4688]+8285] + 20;
					for (g = 0; g < 6 && c->TUJ_gu_a[b*6+5585+g] != -1; g = g + 1)
					{
						c->TUJ_access_a[g+8333] = -1;
					}
					l = b;
					for (g = 0; g < 6 && c->TUJ_gu_a[b*6+5585+g] != -1; g = g + 1)
					{
						s = c->TUJ_gu_a[b*6+5585+g];
						x = c->TUJ_mbr[s*7+4688];
						if (w == x || c->TUJ_hihai[w*48+2380+x] >= 8)
						{
							continue;
						}
						r = ka(c, 4, s, 0);
						c->TUJ_access_a[g+8333] = r;
						if (a == 1)
						{
							if (t < r)
							{
								t = r;
								l = s;
							}
						}
						else
						{
							var canuseknowledge = c->TUJ_tech_a[c->TUJ_mbr[b*7+4688]*48+76+c->TUJ_mbr[s*7+4688]];
							if (t == -1 || r < t)
							{
								if (canuseknowledge < levels)
								{
									t = r;
									l = s;
								}
							}
						}
					}
					h = l;
				}
			}
			else
			{
				h = 0;
			}
		}
		return h;
	}
	internal static unsafe void kd(MainCanvas* a, sbyte* s, int t, sbyte* s2)
	{
		a->TUJ_win_a[a->TUJ_winmax+4] = a->TUJ_wColWhite;
		a->TUJ_win_a[a->TUJ_winmax+0] = 0;
		a->TUJ_win_a[a->TUJ_winmax+1] = 0;
		a->TUJ_win_a[a->TUJ_winmax+2] = 255;
		ni(a, 30);
		a->TUJ_win_a[a->TUJ_winmax+0] = 0;
		a->TUJ_win_a[a->TUJ_winmax+1] = 0;
		iz(a, s);
		if (s2 != null)
			iz(a, s2);
		a->TUJ_cmd_a[a->TUJ_win_a[a->TUJ_winmax+4]+17] = 1;
		a->TUJ_wbSELECT = 1;
		a->TUJ_messagepos = 127;
		a->TUJ_messagenum = t;
	}
	internal static unsafe void ke(MainCanvas* a, sbyte* s, int ma, int mi)
	{
		if (ma == 0)
		{
			;
		}
		else
		{
			a->TUJ_cmd_a[a->TUJ_batitleno] = 1;
			a->TUJ_batitlemin = mi;
			ja(a, a->TUJ_batitlemin, 3, 0, 7, 255, 0, a->TUJ_batitleno);
			a->TUJ_cmd_a[a->TUJ_batitleno+17] = 1;
			a->TUJ_wbSELECT = 1;
			a->TUJ_win_a[a->TUJ_winmax+4] = a->TUJ_wColWhite;
			a->TUJ_win_a[a->TUJ_winmax+0] = 0;
			a->TUJ_win_a[a->TUJ_winmax+1] = 0;
			a->TUJ_win_a[a->TUJ_winmax+2] = 255;
			a->TUJ_win_a[a->TUJ_winmax+3] = 0;
			ni(a, 30);
			a->TUJ_win_a[a->TUJ_winmax+0] = 0;
			a->TUJ_win_a[a->TUJ_winmax+1] = 0;
			iz(a, s);
			ni(a, 100);
			ja(a, mi, 0);
			ni(a, 102);
			ja(a, ma, 0);
			ni(a, 101);
			ni(a, 52);
			a->TUJ_winmo = -2;
			a->TUJ_winmomo = ma;
			a->TUJ_winmomomo = mi;
			a->TUJ_cmd_a[a->TUJ_win_a[a->TUJ_winmax+4]+17] = 1;
			a->TUJ_wbSELECT = 1;
		}
	}
	internal static unsafe ushort kh(MainCanvas* a, sbyte* sIn, int* iIdx)
	{
		ushort b;
		ushort c = 0;
		b = c;
		return b;
	}
	internal static unsafe sbyte* ki(MainCanvas* a, int iIdx, int iMax)
	{
		sbyte* b = (sbyte*)((long)a + 402873 + (long)iIdx);
		return b;
	}
	internal static unsafe void kj(MainCanvas* a, int iPos, sbyte* sbp, int iIdx)
	{
		sbyte b;
		do
		{
			a->TUJ_datawork[iPos] = sbp[iIdx];
			iPos = iPos + 1;
			b = sbp[iIdx];
			iIdx = iIdx + 1;
		}
		while (b != 0);
	}
	internal static unsafe void kj(MainCanvas* a, int iPos, TUJ_byte_a* sbp, int iIdx)
	{
		kj(a, iPos, *(sbyte**)sbp, iIdx);
	}
	internal static unsafe void kk(MainCanvas* a, int iIdx, int iIn)
	{
		a->TUJ_datawork[iIdx] = unchecked((sbyte)(iIn));
	}
	internal static unsafe void kl(MainCanvas* a, int iPos, ushort wdIn)
	{
		a->TUJ_datawork[iPos] = unchecked((sbyte)(wdIn & ((ushort)((1u << 8) - 1))));
		iPos = iPos + 1;
		a->TUJ_datawork[iPos] = unchecked((sbyte)(wdIn >> 8));
	}
	internal static unsafe void kl(MainCanvas* a, int iPos, sbyte* sbp, int iIdx)
	{
		kl(a, iPos, (ushort)(gx(a, sbp, iIdx)));
	}
	internal static unsafe void kl(MainCanvas* a, int iPos, TUJ_byte_a* sbp, int iIdx)
	{
		kl(a, iPos, *(sbyte**)sbp, iIdx);
	}
	internal static unsafe void km(MainCanvas* a)
	{
		for (var b = 1; b < 39116; b = b + 1)
		{
			a->TUJ_datawork[b] = 0;
		}
		a->TUJ_datawork[0] = 1;
	}
	internal static unsafe void kn(MainCanvas* c, int a, int b)
	{
		int g = 0;
		int h = c->TUJ_mbr[a*7+4688];
		int i = c->TUJ_mbr[b*7+4688];
		if (ls(c, h) == a)
		{
			nc(c, c->TUJ_bugun_zik[h+2944], 136, -1);
			for (g = 0; g < 66; g = g + 1)
			{
				if (c->TUJ_mbr[g*7+4688] == h)
				{
					c->TUJ_mbr[g*7+4688] = i;
					c->TUJ_mbr[g*7+4689] = c->TUJ_mbr[b*7+4689];
					if (c->TUJ_mbr[g+5212] == 1)
					{
						c->TUJ_mbr[g+5212] = -1;
						hc(c, c->TUJ_mbr[g+5476]);
						c->TUJ_mbr[g+5476] = 0;
					}
				}
			}
		}
		c->TUJ_mbr[a*7+4688] = c->TUJ_mbr[b*7+4688];
		c->TUJ_mbr[a*7+4689] = c->TUJ_mbr[b*7+4689];
		mx(c);
	}
	internal static unsafe void ko(MainCanvas* a)
	{
		hx(a, (sbyte*)((long)a + 402873), 0);
		if (a->TUJ_datawork[0] < 1)
		{
			km(a);
			if (mu(a) == 1)
			{
				ld(a, 8);
			}
		}
	}
	internal static unsafe void kp(MainCanvas* a)
	{
		int b;
		for (b = 0; b < 48; b = b + 1)
		{
			for (var n = 0; n < 48; n = n + 1)
			{
				a->TUJ_tech_a[b*48+5981+n] = 0;
			}
		}
		int c = 0, g = 0, h = 0, i = 0, l = 0;
		for (b = 0; b < 66; b = b + 1)
		{
			for (l = 0; l < 6; l = l + 1)
			{
				h = a->TUJ_gu_a[b*6+5585+l];
				if (h == -1)
				{
					break;
				}
				h = a->TUJ_mbr[h*7+4688];
				if (h != a->TUJ_mbr[b*7+4688])
				{
					a->TUJ_tech_a[a->TUJ_mbr[b*7+4688]*48+5981+h] = 1;
				}
			}
		}
		for (b = 0; b < 48; b = b + 1)
		{
			if (a->TUJ_sys_a[125]%2 == 0)
			{
				continue;
			}
			for (c = b + 1; c < 48; c = c + 1)
			{
				if (a->TUJ_tech_a[b*48+5981+c] == 1)
				{
					if (a->TUJ_tech_a[b*48+76+c] < 254)
					{
						a->TUJ_tech_a[b*48+76+c] = a->TUJ_tech_a[b*48+76+c] + 1;
					}
					if (a->TUJ_tech_a[c*48+76+b] < 254)
					{
						a->TUJ_tech_a[c*48+76+b] = a->TUJ_tech_a[c*48+76+b] + 1;
					}
				}
			}
		}
		for (b = 0; b < 48; b = b + 1)
		{
			i = 0;
			int p = 0;
			for (g = 0; g < 48; g = g + 1)
			{
				if (a->TUJ_tech_a[b*48+5981+g] != 0)
				{
					i = i + 1;
					p = p + a->TUJ_tech_a[b*48+76+g];
				}
			}
			if (i > 0)
			{
				a->TUJ_tech_a[b+8285] = p / i;
			}
		}
	}
	internal static unsafe void kt(MainCanvas* a)
	{
		hx(a, (sbyte*)((long)a + 402873), 39116);
	}
	internal static unsafe void kt(MainCanvas* a, TUJ_byte_a* s)
	{
		int b = 0, c = 0, g = a->TUJ_pjpo*97 + 14;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kj(a, g, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kl(a, g + 19, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kj(a, g + 21, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kl(a, g + 37, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kj(a, g + 39, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kl(a, g + 55, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kj(a, g + 57, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kl(a, g + 73, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kl(a, g + 75, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kl(a, g + 77, s, (int)(b));
		b = c;
		c = gz(a, s, b, unchecked((sbyte)(44)));
		kj(a, 6, s, (int)(b));
		b = c;
		kt(a);
	}
	internal static unsafe void ku(MainCanvas* g, int a, int b, int c)
	{
		nc(g, a, b, li(g, a, b) + c);
	}
	internal static unsafe int kv(MainCanvas* c, int a, int b)
	{
		int g;
		int l = (a >> 5) + b < 0? 0: (a >> 5) + b;
		int n = (a >> 2 & 7) + b < 0? 0: (a >> 2 & 7) + b;
		int p = (a & 3) + b < 0? 0: (a & 3) + b;
		g = (l << 5) + (n << 2) + p;
		return g;
	}
	internal static unsafe int kw(MainCanvas* g, int a, int b, int c)
	{
		int h;
		c = c + li(g, a, b*4+104);
		if (c < 0 || c > 15)
		{
			h = 0;
		}
		else
		{
			nc(g, a, b*4+104, c);
			h = 1;
		}
		return h;
	}
	internal static unsafe void kx(MainCanvas* g, int a, int b, int c)
	{
		for (var h = 1; h <= g->TUJ_tonari[a*129+0]; h = h + 1)
		{
			kz(g, g->TUJ_tonari[a*129+h], b, c);
		}
	}
	internal static unsafe void ky(MainCanvas* g, int a, int b, int c)
	{
		for (var h = 0; h < 128; h = h + 1)
		{
			if (li(g, h, 136) == a)
			{
				kz(g, h, b, c);
			}
		}
	}
	internal static unsafe void kz(MainCanvas* g, int a, int b, int c)
	{
		if (c > 0)
		{
			c = c * (li(g, a, b*4+120)+1);
		}
		int h = g->TUJ_bugun_zik[a*4+2432+b] + c;
		if (h >= 127 && c > 0)
		{
			if (kw(g, a, b, 1) == 1)
			{
				g->TUJ_bugun_zik[a*4+2432+b] = 32;
			}
			else
			{
				g->TUJ_bugun_zik[a*4+2432+b] = 127;
			}
		}
		else if (h > 96 && c > 0 && gp(g, 128 - h) == 0 && kw(g, a, b, 1) == 1)
		{
			g->TUJ_bugun_zik[a*4+2432+b] = 32;
		}
		else if (h > 8)
		{
			g->TUJ_bugun_zik[a*4+2432+b] = unchecked((sbyte)(h));
		}
		else
		{
			if (h < 0)
			{
				h = 0;
			}
			if (gp(g, h + 1) > 0 || c > 0)
			{
				g->TUJ_bugun_zik[a*4+2432+b] = unchecked((sbyte)(h));
			}
			else
			{
				if (kw(g, a, b, -1) == 1)
				{
					g->TUJ_bugun_zik[a*4+2432+b] = 96;
				}
			}
		}
	}
	internal static unsafe int lb(MainCanvas* a)
	{
		int c;
		if (getHeight() / 60 < getWidth() / 60)
		{
			c = getHeight() / 60;
		}
		else
		{
			c = getWidth() / 60;
		}
		int b = c;
		return b;
	}
	internal static unsafe int lc(MainCanvas* b, int a)
	{
		int[] c = null;
		c = lk(b, 0, a);
		int g, h;
		if (c.Length == 0)
		{
			h = -1;
		}
		else
		{
			nm(b, c);
			h = c[0];
			for (g = 0; g < c.Length - 1; g = g + 1)
			{
				if (li(b, c[g], 144)*2 < li(b, c[g+1], 144)*3)
				{
					h = c[g];
					break;
				}
			}
		}
		return h;
	}
	internal static unsafe void ld(MainCanvas* b, int a)
	{
		b->TUJ_init_now = a;
		b->TUJ_cmd_a[b->TUJ_hFI_KOUBUN] = 0;
		b->TUJ_cmd_a[b->TUJ_winhalt] = 0;
		b->TUJ_cmd_a[b->TUJ_hBITS_ZOKUSEI] = 0;
		b->TUJ_cmd_a[b->TUJ_hMAX_TEIZEI] = 1;
		b->TUJ_cmd_a[b->TUJ_winemblem] = 0;
		b->TUJ_NewData = 1;
	}
	internal static unsafe int[] le(MainCanvas* g, int a, int b, int c)
	{
		int h, i;
		int[] l = null;
		int[] n = null;
		l = lk(g, a, b);
		nm(g, l);
		n = new int[7];
		h = 0;
		int p, r = 0;
		for (i = 0; i < l.Length; i = i + 1)
		{
			p = li(g, l[i], 144);
			if (0 < p && r + p <= c)
			{
				r = r + p;
				h = h + 1;
				n[h] = l[i];
				g->TUJ_tonari[b*129+h] = unchecked((short)(l[i]));
				if (h == 6)
				{
					break;
				}
			}
		}
		n[0] = h;
		g->TUJ_tonari[b*129+0] = unchecked((short)(h));
		return n;
	}
	internal static unsafe int lf(MainCanvas* a, int iY, int iX, int iNum, int iLen, int iWaku)
	{
		a->TUJ_dspPARA[0] = unchecked((sbyte)(iY));
		a->TUJ_dspPARA[1] = unchecked((sbyte)(iX));
		a->TUJ_dspPARA[2] = unchecked((sbyte)(iNum));
		a->TUJ_dspPARA[3] = unchecked((sbyte)(iLen));
		a->TUJ_dspPARA[4] = 0;
		a->TUJ_dspPARA[5] = 1;
		a->TUJ_dspPARA[6] = 4;
		a->TUJ_dspPARA[7] = 4;
		a->TUJ_dspPARA[8] = 0;
		a->TUJ_dspPARA[9] = 0;
		a->TUJ_dspPARA[10] = 0;
		a->TUJ_dspPARA[11] = unchecked((sbyte)(iWaku));
		a->TUJ_dspPARA[12] = -1;
		a->TUJ_dspPARA[13] = -1;
		a->TUJ_dspPARA[14] = -1;
		int b = jc(a, a->TUJ_dspPARA, 0);
		return b;
	}
	internal static unsafe void lg(MainCanvas* b, short* a)
	{
		for (var c = 1; c <= a[0]; c = c + 1)
		{
			if (li(b, a[c], 144) == 0)
			{
				a[0] = (short)(a[0] - 1);
				int g;
				for (g = c; g <= a[0]; g = g + 1)
				{
					a[g] = a[g + 1];
				}
				c = c - 1;
			}
		}
	}
	internal static unsafe int li(MainCanvas* c, int a, int b)
	{
		int g;
		if (a < 0 || a >= 128)
		{
			g = -1;
		}
		else if (b == 80)
		{
			b = b / 8;
			g = gw(c, c->TUJ_bugun_zik[a*19+b]) + (c->TUJ_bugun_zik[a*19+(b+1)] & 15)*256;
		}
		else if (b >= 136)
		{
			g = c->TUJ_bugun_zik[a*19+b/8];
		}
		else
		{
			b = b / 4;
			var newb = gw(c, c->TUJ_bugun_zik[a*19+b/2]);
			if ((b & 1) == 0)
			{
				g = newb & 15;
			}
			else
			{
				g = newb >> 4;
			}
		}
		return g;
	}
	internal static unsafe short* lj(MainCanvas* g, int a, int b, int c)
	{
		short* h;
		if (c == -1)
		{
			h = (short*)@new(258u);
		}
		else
		{
			h = &g->TUJ_tonari[c*129];
		}
		int i, l, n, p;
		if (a == 0)
		{
			p = 0;
			for (l = 0; l < 128; l = l + 1)
			{
				if (li(g, l, 136) == b)
				{
					p = p + 1;
					h[p] = unchecked((short)(l));
				}
			}
			h[0] = unchecked((short)(p));
		}
		if (a == 1)
		{
			n = 0;
			for (i = 0; i < 128; i = i + 1)
			{
				if (g->TUJ_mbr[li(g, i, 136)*7+4688] == b)
				{
					n = n + 1;
					h[n] = unchecked((short)(i));
				}
			}
			h[0] = unchecked((short)(n));
		}
		short* r = h;
		return r;
	}
	internal static unsafe int[] lk(MainCanvas* c, int a, int b)
	{
		int g, h;
		int[] l = new int[128];
		g = 0;
		if (a == 0)
		{
			for (int i = 0; i < 128; i = i + 1)
			{
				if (li(c, i, 136) == b)
				{
					l[g] = i;
					g = g + 1;
				}
			}
		}
		else
		{
			b = c->TUJ_mbr[b*7+4688];
			for (h = 0; h < 128; h = h + 1)
			{
				if (c->TUJ_mbr[li(c, h, 136)*7+4688] == b)
				{
					l[g] = h;
					g = g + 1;
				}
			}
		}
		System.Array.Resize(ref l, g);
		int[] n = l;
		return n;
	}
	internal static unsafe int ll(MainCanvas* b, int a)
	{
		int c;
		int g = 0;
		for (c = 0; c < 128; c = c + 1)
		{
			if (li(b, c, 136) == a)
			{
				g = g + 1;
			}
		}
		int h = g;
		return h;
	}
	internal static unsafe int lm(MainCanvas* c, int a, int b)
	{
		int g = c->TUJ_bugun_zik[a + 2944 + b];
		return g;
	}
	internal static unsafe int ln(MainCanvas* b, int a)
	{
		int c;
		int g = 0;
		for (c = 0; c < 128; c = c + 1)
		{
			if (li(b, c, 136) == a)
			{
				g = g + li(b, c, 144);
			}
		}
		int h = g;
		return h;
	}
	internal static unsafe int lo(MainCanvas* b, int a)
	{
		int c = b->TUJ_mbr[a*7+4688], g;
		if (c == b->TUJ_winsel)
		{
			g = 39;
		}
		else
		{
			c = b->TUJ_tech_a[c*48+76+b->TUJ_winsel] / 16;
			g = c / 2*32 + 28 - c / 2*4;
		}
		return g;
	}
	internal static unsafe int lq(MainCanvas* a, int y, int x)
	{
		int b;
		if (y < 0 || y >= 80 || x < 0 || x >= 140)
		{
			b = -1;
		}
		else
		{
			b = a->TUJ_datawork[(y + a->TUJ_pro_x)*140+26492+x+a->TUJ_pro_y];
		}
		return b;
	}
	internal static unsafe int ls(MainCanvas* b, int a)
	{
		int c = li(b, lm(b, a, 0), 136);
		return c;
	}
	internal static unsafe int lt(MainCanvas* c, int a, int b)
	{
		int g;
		int h = 0;
		for (g = 1; g <= c->TUJ_tonari[a*129+0]; g = g + 1)
		{
			if (h < li(c, c->TUJ_tonari[a*129+g], b))
			{
				h = li(c, c->TUJ_tonari[a*129+g], b);
			}
		}
		int i = h;
		return i;
	}
	internal static unsafe void lu(MainCanvas* c, int a, int b)
	{
		int g = li(c, a, 136);
		if (g == b)
		{
			return;
		}
		int h = c->TUJ_mbr[b*7+4687] * ln(c, b) + c->TUJ_mbr[g*7+4687] * li(c, a, 144);
		nc(c, a, 136, b);
		if (ln(c, b) != 0)
		{
			c->TUJ_mbr[b*7+4687] = h / ln(c, b);
		}
	}
}
