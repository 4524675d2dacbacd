/*
 * Reads and updates game state held in the canvas's flat arrays. Provinces take seven ints each in
 * data from offset 4684, with the owning clan at slot +4. Neighbour lists take six slots each from
 * 5585 and end early at -1. Clan relations form a 48 by 48 table from 76, and each of 128 units
 * packs its fields into 19 bytes of units. ProvinceInfo dispatches on a func code to queries and
 * actions that lean on ProvinceSoldiers, UnitField and itself. The unit helpers select, sort,
 * train and move units by their province field (136) and soldier field (144), while the Store
 * helpers, ClearDataWork, LoadData and SaveData fill the dataWork buffer and pass it to
 * Scratchpad.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// func 0 tests whether b is in province a's neighbour list; 1 sums, over provinces owned by
	/// clan b, a count (a 0), slot +0 (a 1) or soldiers; 2 caps a gain; 3 gives a value chosen by
	/// a; 4 rates province a; 5 opens the province windows; 8 counts or picks neighbours of b; any
	/// other code returns 0.
	/// </summary>
	internal static unsafe int ProvinceInfo(MainCanvas* canvas, int func, int a, int b)
	{
		int g = 0, result = 0, province = 0, l = 0, total = 0, p = 0, strength = 0, neighbour = 0, best = 0, v = 0, clan = 0, otherClan = 0, neighbourClan = 0, limit = 0, recruits = 0, affordable = 0, room = 0;
		if (func == 0)
		{
			{
				var found = 0;
				// Stops at the -1 sentinel or after six slots, whichever comes first.
				for (v = 0; v < 6 && canvas->data[a*6+5585+v] != -1; v = v + 1)
				{
					if (canvas->data[a*6+5585+v] == b)
					{
						found = 1;
						break;
					}
				}
				result = found;
			}
		}
		else if (func == 1)
		{
			for (p = 0; p < 66; p = p + 1)
			{
				if (canvas->data[p*7+4688] == b)
				{
					if (a == 0)
					{
						total = total + 1;
					}
					else if (a == 1)
					{
						total = total + canvas->data[p*7+4684];
					}
					else
					{
						total = total + ProvinceSoldiers(canvas, p);
					}
				}
			}
			result = total;
		}
		else if (func == 2)
		{
			// Here b is a unit: the gain is the least of the room left under 999 soldiers in its
			// province, the room under 99 in the unit, and the clan's data[clan+28] divided by 5,
			// then capped at 99. Example: province 950, unit 40, clan value 300 gives min(49, 59,
			// 60) = 49.
			if (a == 2)
			{
				province = UnitField(canvas, b, 136);
				if (999 - ProvinceSoldiers(canvas, province) < 99 - UnitField(canvas, b, 144))
				{
					room = 999 - ProvinceSoldiers(canvas, province);
				}
				else
				{
					room = 99 - UnitField(canvas, b, 144);
				}
				if (canvas->data[canvas->data[province*7+4688]+28] / 5 < room)
				{
					affordable = canvas->data[canvas->data[province*7+4688]+28] / 5;
				}
				else
				{
					if (999 - ProvinceSoldiers(canvas, province) < 99 - UnitField(canvas, b, 144))
					{
						affordable = 999 - ProvinceSoldiers(canvas, province);
					}
					else
					{
						affordable = 99 - UnitField(canvas, b, 144);
					}
				}
				if (99 < affordable)
				{
					recruits = 99;
				}
				else
				{
					if (999 - ProvinceSoldiers(canvas, province) < 99 - UnitField(canvas, b, 144))
					{
						limit = 999 - ProvinceSoldiers(canvas, province);
					}
					else
					{
						limit = 99 - UnitField(canvas, b, 144);
					}
					if (canvas->data[canvas->data[province*7+4688]+28] / 5 < limit)
					{
						limit = canvas->data[canvas->data[province*7+4688]+28] / 5;
					}
					else
					{
						if (999 - ProvinceSoldiers(canvas, province) < 99 - UnitField(canvas, b, 144))
						{
							limit = 999 - ProvinceSoldiers(canvas, province);
						}
						else
						{
							limit = 99 - UnitField(canvas, b, 144);
						}
					}
					recruits = limit;
				}
				result = recruits;
			}
			else if (ProvinceSoldiers(canvas, b) == 0 || canvas->data[b*7+4687] >= 50)
			{
				result = 0;
			}
			else
			{
				// The gain is min(50 minus the current slot +3 value, clan value times 6 over the
				// soldier count). Example: current 30, clan value 200, 120 soldiers gives min(20,
				// 10) = 10.
				if (50 - canvas->data[b*7+4687] < canvas->data[canvas->data[b*7+4688]+28]*6/ProvinceSoldiers(canvas, b))
				{
					result = 50 - canvas->data[b*7+4687];
				}
				else
				{
					result = canvas->data[canvas->data[b*7+4688]+28]*6/ProvinceSoldiers(canvas, b);
				}
			}
		}
		else if (func == 3)
		{
			if (a == 2)
			{
				result = 5;
			}
			else if (a == 3)
			{
				result = 5;
			}
			else if (a == 10)
			{
				result = 20;
			}
			else if (a == 5)
			{
				result = 10;
			}
			else
			{
				// Every other a gives half of province b's slot +1 value, truncated.
				result = canvas->data[b*7+4685] / 2;
			}
		}
		else if (func == 4)
		{
			// The product of attack strength, soldier count and slot +3; func 8 ranks neighbours
			// by this number.
			result = AttackStrength(canvas, a) * ProvinceSoldiers(canvas, a) * canvas->data[a*7+4687];
		}
		else
		{
			if (func == 5)
			{
				// func 5 is not part of the else-if chain below, so after showing the windows it
				// still reaches the final else and returns 0.
				canvas->bAUTO_ZOKUSEI = 1;
				canvas->initNow = 1;
				canvas->heap[canvas->hTYPE_SEL] = 0;
				canvas->heap[canvas->dateWindow] = 1;
				canvas->heap[canvas->moneyWindow] = 1;
				canvas->heap[canvas->hAI_TURIKANE] = 0;
				canvas->heap[canvas->hMAX_TEIZEI] = 0;
				canvas->heap[canvas->provinceWindow] = 1;
				ShowWindow(canvas, canvas->provinceWindow, a, 0);
				ShowWindow(canvas, canvas->dateWindow);
				// The money window is shown for the clan that owns province a.
				ShowWindow(canvas, canvas->moneyWindow, canvas->data[a*7+4688], 0);
				canvas->newData = 1;
			}
			if (func == 8)
			{
				l = 0;
				clan = canvas->data[b*7+4688];
				// a 0 counts neighbours held by another clan whose entry in the table at 2380 is
				// below 8.
				if (a == 0)
				{
					for (g = 0; g < 6 && canvas->data[b*6+5585+g] != -1; g = g + 1)
					{
						neighbourClan = canvas->data[canvas->data[b*6+5585+g]*7+4688];
						if (clan != neighbourClan && canvas->data[clan*48+2380+neighbourClan] < 8)
						{
							l = l + 1;
						}
					}
					result = l;
				}
				else
				{
					// Otherwise one neighbour is chosen from those that pass the same test. For a
					// 1 it is the highest rated; for any other a it is the lowest rated whose
					// relation entry is below the clan's average at 8285 plus 20. If none
					// qualifies, b itself is returned.
					best = -1;
					var threshold = canvas->data[canvas->data[b*7+4688]+8285] + 20;
					for (g = 0; g < 6 && canvas->data[b*6+5585+g] != -1; g = g + 1)
					{
						// Each scanned slot of data[8333..] is reset to -1 first, so neighbours
						// skipped by the test keep -1 while the others receive their rating.
						canvas->data[g+8333] = -1;
					}
					l = b;
					for (g = 0; g < 6 && canvas->data[b*6+5585+g] != -1; g = g + 1)
					{
						neighbour = canvas->data[b*6+5585+g];
						otherClan = canvas->data[neighbour*7+4688];
						if (clan == otherClan || canvas->data[clan*48+2380+otherClan] >= 8)
						{
							continue;
						}
						strength = ProvinceInfo(canvas, 4, neighbour, 0);
						canvas->data[g+8333] = strength;
						if (a == 1)
						{
							if (best < strength)
							{
								best = strength;
								l = neighbour;
							}
						}
						else
						{
							var relation = canvas->data[canvas->data[b*7+4688]*48+76+canvas->data[neighbour*7+4688]];
							if (best == -1 || strength < best)
							{
								if (relation < threshold)
								{
									best = strength;
									l = neighbour;
								}
							}
						}
					}
					result = l;
				}
			}
			else
			{
				result = 0;
			}
		}
		return result;
	}
	internal static unsafe void ShowNews(MainCanvas* canvas, sbyte* s, int t, sbyte* s2)
	{
		// The message goes to the current message line; message 30 is written first, then s and,
		// if given, s2.
		canvas->workArea[canvas->textState+4] = canvas->messageLine;
		canvas->workArea[canvas->textState+0] = 0;
		canvas->workArea[canvas->textState+1] = 0;
		canvas->workArea[canvas->textState+2] = 255;
		WriteMessage(canvas, 30);
		canvas->workArea[canvas->textState+0] = 0;
		canvas->workArea[canvas->textState+1] = 0;
		WriteString(canvas, s);
		if (s2 != null)
			WriteString(canvas, s2);
		// Flags the window for redraw; messageNum records t next to the position set to 127.
		canvas->heap[canvas->workArea[canvas->textState+4]+17] = 1;
		canvas->windowsChanged = 1;
		canvas->messagePos = 127;
		canvas->messageNum = t;
	}
	internal static unsafe void ShowBattleTitle(MainCanvas* canvas, sbyte* s, int ma, int mi)
	{
		// A zero ma shows nothing and leaves every field unchanged.
		if (ma == 0)
		{
			;
		}
		else
		{
			canvas->heap[canvas->battleTitleWindow] = 1;
			canvas->battleTitleMin = mi;
			// mi is written as a three-digit number into the battle title window.
			WriteNumber(canvas, canvas->battleTitleMin, 3, 0, 7, 255, 0, canvas->battleTitleWindow);
			canvas->heap[canvas->battleTitleWindow+17] = 1;
			canvas->windowsChanged = 1;
			canvas->workArea[canvas->textState+4] = canvas->messageLine;
			canvas->workArea[canvas->textState+0] = 0;
			canvas->workArea[canvas->textState+1] = 0;
			canvas->workArea[canvas->textState+2] = 255;
			canvas->workArea[canvas->textState+3] = 0;
			// Builds the line as message 30, s, message 100, mi, message 102, ma, message 101,
			// message 52.
			WriteMessage(canvas, 30);
			canvas->workArea[canvas->textState+0] = 0;
			canvas->workArea[canvas->textState+1] = 0;
			WriteString(canvas, s);
			WriteMessage(canvas, 100);
			WriteNumber(canvas, mi, 0);
			WriteMessage(canvas, 102);
			WriteNumber(canvas, ma, 0);
			WriteMessage(canvas, 101);
			WriteMessage(canvas, 52);
			// winmo is set to -2, and ma and mi are kept in winmomo and winmomomo.
			canvas->winmo = -2;
			canvas->winmomo = ma;
			canvas->winmomomo = mi;
			canvas->heap[canvas->workArea[canvas->textState+4]+17] = 1;
			canvas->windowsChanged = 1;
		}
	}
	internal static unsafe ushort ReadWord(MainCanvas* canvas, sbyte* sIn, int* iIdx)
	{
		ushort b;
		ushort c = 0;
		b = c;
		return b;
	}
	internal static unsafe sbyte* DataWorkAt(MainCanvas* canvas, int iIdx, int iMax)
	{
		return &canvas->dataWork[iIdx];
	}
	internal static unsafe void StoreString(MainCanvas* canvas, int iPos, sbyte* sbp, int iIdx)
	{
		sbyte b;
		// Copies bytes up to and including the terminating zero, which is written before the loop
		// sees it; no bound is checked.
		do
		{
			canvas->dataWork[iPos] = sbp[iIdx];
			iPos = iPos + 1;
			b = sbp[iIdx];
			iIdx = iIdx + 1;
		}
		while (b != 0);
	}
	internal static unsafe void StoreString(MainCanvas* canvas, int iPos, TUJ_byte_a* sbp, int iIdx)
	{
		// The first field of the TUJ_byte_a is read as the sbyte pointer to copy from.
		StoreString(canvas, iPos, *(sbyte**)sbp, iIdx);
	}
	internal static unsafe void StoreByte(MainCanvas* canvas, int iIdx, int iIn)
	{
		canvas->dataWork[iIdx] = (sbyte)iIn;
	}
	internal static unsafe void StoreWord(MainCanvas* canvas, int iPos, ushort wdIn)
	{
		// Stored low byte first: 0x1234 puts 0x34 at iPos and 0x12 at iPos+1.
		canvas->dataWork[iPos] = (sbyte)(wdIn & 255);
		iPos = iPos + 1;
		canvas->dataWork[iPos] = (sbyte)(wdIn >> 8);
	}
	internal static unsafe void StoreWord(MainCanvas* canvas, int iPos, sbyte* sbp, int iIdx)
	{
		// The number parsed at sbp[iIdx] is truncated to 16 bits.
		StoreWord(canvas, iPos, (ushort)(ParseNumber(canvas, sbp, iIdx)));
	}
	internal static unsafe void StoreWord(MainCanvas* canvas, int iPos, TUJ_byte_a* sbp, int iIdx)
	{
		StoreWord(canvas, iPos, *(sbyte**)sbp, iIdx);
	}
	internal static unsafe void ClearDataWork(MainCanvas* canvas)
	{
		// Zeroes bytes 1 to 39115, the same length SaveData hands to Scratchpad, and sets byte 0
		// to 1, which LoadData accepts as initialised.
		for (var b = 1; b < 39116; b = b + 1)
		{
			canvas->dataWork[b] = 0;
		}
		canvas->dataWork[0] = 1;
	}
	internal static unsafe void Annex(MainCanvas* canvas, int province, int conqueror)
	{
		int g = 0;
		// Both clans are read before any ownership changes below.
		int oldClan = canvas->data[province*7+4688];
		int newClan = canvas->data[conqueror*7+4688];
		// Taking a clan's capital sets that clan's first leader to province -1 and hands every
		// province of the clan to the conqueror's clan. Slot +5 is copied from the conqueror, and
		// provinces flagged 1 at 5212 get flag -1 with their block at 5476 freed and zeroed.
		if (Capital(canvas, oldClan) == province)
		{
			SetUnitField(canvas, canvas->units[oldClan+2944], 136, -1);
			for (g = 0; g < 66; g = g + 1)
			{
				if (canvas->data[g*7+4688] == oldClan)
				{
					canvas->data[g*7+4688] = newClan;
					canvas->data[g*7+4689] = canvas->data[conqueror*7+4689];
					if (canvas->data[g+5212] == 1)
					{
						canvas->data[g+5212] = -1;
						FreeInts(canvas, canvas->data[g+5476]);
						canvas->data[g+5476] = 0;
					}
				}
			}
		}
		canvas->data[province*7+4688] = canvas->data[conqueror*7+4688];
		canvas->data[province*7+4689] = canvas->data[conqueror*7+4689];
		// Borders are recomputed after any change of ownership.
		MarkBorders(canvas);
	}
	internal static unsafe void LoadData(MainCanvas* canvas)
	{
		Scratchpad(canvas, canvas->dataWork, 0);
		// A first byte below 1 is treated as no usable data: the buffer is reset, and a fresh
		// start in mode 8 follows when FreshMap returns 1.
		if (canvas->dataWork[0] < 1)
		{
			ClearDataWork(canvas);
			if (FreshMap(canvas) == 1)
			{
				ShowFreshStart(canvas, 8);
			}
		}
	}
	internal static unsafe void GrowRelations(MainCanvas* canvas)
	{
		int b;
		for (b = 0; b < 48; b = b + 1)
		{
			for (var n = 0; n < 48; n = n + 1)
			{
				canvas->data[b*48+5981+n] = 0;
			}
		}
		int c = 0, g = 0, h = 0, i = 0, l = 0;
		for (b = 0; b < 66; b = b + 1)
		{
			for (l = 0; l < 6; l = l + 1)
			{
				h = canvas->data[b*6+5585+l];
				if (h == -1)
				{
					break;
				}
				h = canvas->data[h*7+4688];
				if (h != canvas->data[b*7+4688])
				{
					canvas->data[canvas->data[b*7+4688]*48+5981+h] = 1;
				}
			}
		}
		for (b = 0; b < 48; b = b + 1)
		{
			// The test does not depend on b, so an even sys[125] skips every pair in this pass.
			if (canvas->sys[125]%2 == 0)
			{
				continue;
			}
			for (c = b + 1; c < 48; c = c + 1)
			{
				// Only pairs with c above b are visited; both directions of the relation table at
				// 76 rise by one, stopping at 254.
				if (canvas->data[b*48+5981+c] == 1)
				{
					if (canvas->data[b*48+76+c] < 254)
					{
						canvas->data[b*48+76+c] = canvas->data[b*48+76+c] + 1;
					}
					if (canvas->data[c*48+76+b] < 254)
					{
						canvas->data[c*48+76+b] = canvas->data[c*48+76+b] + 1;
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
				if (canvas->data[b*48+5981+g] != 0)
				{
					i = i + 1;
					p = p + canvas->data[b*48+76+g];
				}
			}
			// Clan b's average relation with the clans it touches goes to 8285+b; a clan with no
			// contacts keeps its old value there.
			if (i > 0)
			{
				canvas->data[b+8285] = p / i;
			}
		}
	}
	internal static unsafe void SaveData(MainCanvas* canvas)
	{
		Scratchpad(canvas, canvas->dataWork, 39116);
	}
	internal static unsafe void SaveData(MainCanvas* canvas, TUJ_byte_a* s)
	{
		// Splits s at commas (44) into a 97-byte record at pjpo*97+14, strings and 16-bit words at
		// fixed offsets, plus one string at offset 6. NextToken's result gives where the following
		// field starts.
		int b = 0, c = 0, g = canvas->pjpo*97 + 14;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreString(canvas, g, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreWord(canvas, g + 19, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreString(canvas, g + 21, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreWord(canvas, g + 37, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreString(canvas, g + 39, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreWord(canvas, g + 55, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreString(canvas, g + 57, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreWord(canvas, g + 73, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreWord(canvas, g + 75, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreWord(canvas, g + 77, s, b);
		b = c;
		c = NextToken(canvas, s, b, (sbyte)44);
		StoreString(canvas, 6, s, b);
		b = c;
		SaveData(canvas);
	}
	internal static unsafe void AddUnitField(MainCanvas* canvas, int unit, int field, int amount)
	{
		SetUnitField(canvas, unit, field, UnitField(canvas, unit, field) + amount);
	}
	internal static unsafe int ShadeColour(MainCanvas* canvas, int colour, int shade)
	{
		int g;
		// The colour packs three bits at 5 to 7, three at 2 to 4 and two at 0 to 1; shade is added
		// to each and clamped at 0. Example: 109 (3, 3, 1) with shade -1 gives (2, 2, 0) = 72.
		int l = (colour >> 5) + shade < 0? 0: (colour >> 5) + shade;
		int n = (colour >> 2 & 7) + shade < 0? 0: (colour >> 2 & 7) + shade;
		int p = (colour & 3) + shade < 0? 0: (colour & 3) + shade;
		g = (l << 5) + (n << 2) + p;
		return g;
	}
	internal static unsafe int ChangeSkill(MainCanvas* canvas, int unit, int skill, int change)
	{
		int result;
		// The level is the four-bit field skill*4+104; a change that would leave 0..15 is refused
		// and returns 0.
		change = change + UnitField(canvas, unit, skill*4+104);
		if (change < 0 || change > 15)
		{
			result = 0;
		}
		else
		{
			SetUnitField(canvas, unit, skill*4+104, change);
			result = 1;
		}
		return result;
	}
	internal static unsafe void TrainMarchers(MainCanvas* canvas, int province, int skill, int amount)
	{
		for (var h = 1; h <= canvas->marchLists[province*129+0]; h = h + 1)
		{
			TrainUnit(canvas, canvas->marchLists[province*129+h], skill, amount);
		}
	}
	internal static unsafe void TrainProvinceUnits(MainCanvas* canvas, int province, int skill, int amount)
	{
		for (var h = 0; h < 128; h = h + 1)
		{
			if (UnitField(canvas, h, 136) == province)
			{
				TrainUnit(canvas, h, skill, amount);
			}
		}
	}
	internal static unsafe void TrainUnit(MainCanvas* canvas, int unit, int skill, int amount)
	{
		if (amount > 0)
		{
			// A positive gain is multiplied by one plus the field skill*4+120.
			amount = amount * (UnitField(canvas, unit, skill*4+120)+1);
		}
		int experience = canvas->units[unit*4+2432+skill] + amount;
		// Experience is the byte at units[unit*4+2432+skill]. Reaching 127 raises the skill and
		// restarts at 32; at the level cap it holds at 127.
		if (experience >= 127 && amount > 0)
		{
			if (ChangeSkill(canvas, unit, skill, 1) == 1)
			{
				canvas->units[unit*4+2432+skill] = 32;
			}
			else
			{
				canvas->units[unit*4+2432+skill] = 127;
			}
		}
		else if (experience > 96 && amount > 0 && RandomNumber(canvas, 128 - experience) == 0 && ChangeSkill(canvas, unit, skill, 1) == 1)
		{
			canvas->units[unit*4+2432+skill] = 32;
		}
		else if (experience > 8)
		{
			canvas->units[unit*4+2432+skill] = (sbyte)experience;
		}
		else
		{
			// At 8 or below, experience is clamped at 0. A non-positive amount with RandomNumber
			// returning 0 lowers the skill and sets 96; if the skill is already 0 the byte is left
			// as it was.
			if (experience < 0)
			{
				experience = 0;
			}
			if (RandomNumber(canvas, experience + 1) > 0 || amount > 0)
			{
				canvas->units[unit*4+2432+skill] = (sbyte)experience;
			}
			else
			{
				if (ChangeSkill(canvas, unit, skill, -1) == 1)
				{
					canvas->units[unit*4+2432+skill] = 96;
				}
			}
		}
	}
	internal static unsafe int CellSize(MainCanvas* canvas)
	{
		int size;
		// The smaller of height/60 and width/60.
		if (getHeight() / 60 < getWidth() / 60)
		{
			size = getHeight() / 60;
		}
		else
		{
			size = getWidth() / 60;
		}
		return size;
	}
	internal static unsafe int UnitToReinforce(MainCanvas* canvas, int province)
	{
		int[] units = null;
		units = UnitArray(canvas, 0, province);
		int g, result;
		if (units.Length == 0)
		{
			result = -1;
		}
		else
		{
			// After sorting, the first unit whose soldiers times 2 fall below the next unit's
			// times 3 is chosen. Example: 40 and 30 give 80 < 90, so the first unit. If no pair
			// qualifies, units[0] is kept; an empty province gives -1.
			SortUnitsByAttack(canvas, units);
			result = units[0];
			for (g = 0; g < units.Length - 1; g = g + 1)
			{
				if (UnitField(canvas, units[g], 144)*2 < UnitField(canvas, units[g+1], 144)*3)
				{
					result = units[g];
					break;
				}
			}
		}
		return result;
	}
	internal static unsafe void ShowFreshStart(MainCanvas* canvas, int mode)
	{
		canvas->initNow = mode;
		canvas->heap[canvas->moneyWindow] = 0;
		canvas->heap[canvas->haltWindow] = 0;
		canvas->heap[canvas->provinceWindow] = 0;
		canvas->heap[canvas->hMAX_TEIZEI] = 1;
		canvas->heap[canvas->emblemWindow] = 0;
		canvas->newData = 1;
	}
	internal static unsafe int[] ChooseMarchers(MainCanvas* canvas, int mode, int province, int limit)
	{
		int count, i;
		int[] units = null;
		int[] chosen = null;
		units = UnitArray(canvas, mode, province);
		SortUnitsByAttack(canvas, units);
		chosen = new int[7];
		count = 0;
		int soldiers, total = 0;
		// Greedy in sorted order: units with no soldiers, or that would push the total past limit,
		// are skipped. Example: limit 100 with 60, 50, 30 picks 60 and 30. At most six units are
		// taken.
		for (i = 0; i < units.Length; i = i + 1)
		{
			soldiers = UnitField(canvas, units[i], 144);
			if (0 < soldiers && total + soldiers <= limit)
			{
				total = total + soldiers;
				count = count + 1;
				chosen[count] = units[i];
				canvas->marchLists[province*129+count] = (short)units[i];
				if (count == 6)
				{
					break;
				}
			}
		}
		// Index 0 of both the returned array and the march list row holds the count.
		chosen[0] = count;
		canvas->marchLists[province*129+0] = (short)count;
		return chosen;
	}
	internal static unsafe int OpenTextWindow(MainCanvas* canvas, int iY, int iX, int iNum, int iLen, int iBorder)
	{
		canvas->windowParameters[0] = (sbyte)iY;
		canvas->windowParameters[1] = (sbyte)iX;
		canvas->windowParameters[2] = (sbyte)iNum;
		canvas->windowParameters[3] = (sbyte)iLen;
		// Only position, line count, length and border vary; the other parameters are fixed.
		canvas->windowParameters[4] = 0;
		canvas->windowParameters[5] = 1;
		canvas->windowParameters[6] = 4;
		canvas->windowParameters[7] = 4;
		canvas->windowParameters[8] = 0;
		canvas->windowParameters[9] = 0;
		canvas->windowParameters[10] = 0;
		canvas->windowParameters[11] = (sbyte)iBorder;
		canvas->windowParameters[12] = -1;
		canvas->windowParameters[13] = -1;
		canvas->windowParameters[14] = -1;
		return OpenWindow(canvas, canvas->windowParameters, 0);
	}
	internal static unsafe void DropEmptyUnits(MainCanvas* canvas, short* list)
	{
		for (var c = 1; c <= list[0]; c = c + 1)
		{
			if (UnitField(canvas, list[c], 144) == 0)
			{
				// Later entries shift down one place, and c is stepped back so the entry moved
				// into slot c is checked too.
				list[0] = (short)(list[0] - 1);
				int g;
				for (g = c; g <= list[0]; g = g + 1)
				{
					list[g] = list[g + 1];
				}
				c = c - 1;
			}
		}
	}
	internal static unsafe int UnitField(MainCanvas* canvas, int unit, int field)
	{
		int result;
		// Any unit outside 0..127 reads as -1.
		if (unit < 0 || unit >= 128)
		{
			result = -1;
		}
		else if (field == 80)
		{
			field = field / 8;
			result = UnsignedByte(canvas, canvas->units[unit*19+field]) + (canvas->units[unit*19+(field+1)] & 15)*256;
		}
		else if (field >= 136)
		{
			result = canvas->units[unit*19+field/8];
		}
		else
		{
			// Any other field is a four-bit value: field/4 picks the nibble, even for low and odd
			// for high. Field 104 gives nibble 26, the low half of byte 13.
			field = field / 4;
			var pair = UnsignedByte(canvas, canvas->units[unit*19+field/2]);
			if ((field & 1) == 0)
			{
				result = pair & 15;
			}
			else
			{
				result = pair >> 4;
			}
		}
		return result;
	}
	internal static unsafe short* UnitList(MainCanvas* canvas, int mode, int target, int list)
	{
		short* h;
		// A list of -1 allocates 258 bytes, room for a count and 128 unit ids; any other value
		// writes into that province's march list row.
		if (list == -1)
		{
			h = (short*)System.Runtime.InteropServices.Marshal.AllocHGlobal(258);
		}
		else
		{
			h = &canvas->marchLists[list*129];
		}
		int i, l, n, p;
		if (mode == 0)
		{
			p = 0;
			for (l = 0; l < 128; l = l + 1)
			{
				if (UnitField(canvas, l, 136) == target)
				{
					p = p + 1;
					h[p] = (short)l;
				}
			}
			h[0] = (short)p;
		}
		if (mode == 1)
		{
			n = 0;
			for (i = 0; i < 128; i = i + 1)
			{
				// Mode 1 takes target as a clan and matches the clan owning each unit's province.
				if (canvas->data[UnitField(canvas, i, 136)*7+4688] == target)
				{
					n = n + 1;
					h[n] = (short)i;
				}
			}
			h[0] = (short)n;
		}
		return h;
	}
	internal static unsafe int[] UnitArray(MainCanvas* canvas, int mode, int target)
	{
		int g, h;
		int[] units = new int[128];
		g = 0;
		if (mode == 0)
		{
			for (int i = 0; i < 128; i = i + 1)
			{
				if (UnitField(canvas, i, 136) == target)
				{
					units[g] = i;
					g = g + 1;
				}
			}
		}
		else
		{
			// Unlike UnitList, mode 1 here takes a province and converts it to its owning clan
			// first.
			target = canvas->data[target*7+4688];
			for (h = 0; h < 128; h = h + 1)
			{
				if (canvas->data[UnitField(canvas, h, 136)*7+4688] == target)
				{
					units[g] = h;
					g = g + 1;
				}
			}
		}
		// Trimmed to the number found, so the length is the unit count.
		System.Array.Resize(ref units, g);
		return units;
	}
	internal static unsafe int UnitCount(MainCanvas* canvas, int province)
	{
		int c;
		int count = 0;
		for (c = 0; c < 128; c = c + 1)
		{
			if (UnitField(canvas, c, 136) == province)
			{
				count = count + 1;
			}
		}
		return count;
	}
	internal static unsafe int ClanLeader(MainCanvas* canvas, int clan, int index)
	{
		return canvas->units[clan + 2944 + index];
	}
	internal static unsafe int ProvinceSoldiers(MainCanvas* canvas, int province)
	{
		int c;
		int total = 0;
		for (c = 0; c < 128; c = c + 1)
		{
			if (UnitField(canvas, c, 136) == province)
			{
				total = total + UnitField(canvas, c, 144);
			}
		}
		return total;
	}
	internal static unsafe int ProvinceColour(MainCanvas* canvas, int province)
	{
		int c = canvas->data[province*7+4688], colour;
		if (c == canvas->playerClan)
		{
			colour = 39;
		}
		else
		{
			// Other clans are graded by their relation toward the player, taken in steps of 32.
			// Example: 100 gives 6, halved to 3, so 3*32 + 28 - 12 = 112.
			c = canvas->data[c*48+76+canvas->playerClan] / 16;
			colour = c / 2*32 + 28 - c / 2*4;
		}
		return colour;
	}
	internal static unsafe int ProvinceAt(MainCanvas* canvas, int y, int x)
	{
		int result;
		// The map is 80 rows by 140 bytes in dataWork from 26492, offset by pro_x on rows and
		// pro_y on columns.
		if (y < 0 || y >= 80 || x < 0 || x >= 140)
		{
			result = -1;
		}
		else
		{
			result = canvas->dataWork[(y + canvas->pro_x)*140+26492+x+canvas->pro_y];
		}
		return result;
	}
	internal static unsafe int Capital(MainCanvas* canvas, int clan)
	{
		// The clan's capital is the province of its first leader.
		return UnitField(canvas, ClanLeader(canvas, clan, 0), 136);
	}
	internal static unsafe int MarchListBest(MainCanvas* canvas, int province, int field)
	{
		int g;
		int best = 0;
		// Returns 0 for an empty march list.
		for (g = 1; g <= canvas->marchLists[province*129+0]; g = g + 1)
		{
			if (best < UnitField(canvas, canvas->marchLists[province*129+g], field))
			{
				best = UnitField(canvas, canvas->marchLists[province*129+g], field);
			}
		}
		return best;
	}
	internal static unsafe void MoveUnit(MainCanvas* canvas, int unit, int province)
	{
		int from = UnitField(canvas, unit, 136);
		if (from == province)
		{
			return;
		}
		// The weighted sum is taken before the move, so slot +3 becomes the soldier-weighted mean.
		// Example: 100 soldiers at 40 plus a unit of 50 from a province at 20 gives 5000 / 150 =
		// 33.
		int drill = canvas->data[province*7+4687] * ProvinceSoldiers(canvas, province) + canvas->data[from*7+4687] * UnitField(canvas, unit, 144);
		SetUnitField(canvas, unit, 136, province);
		// If the destination still has no soldiers, its value is left unchanged and nothing is
		// divided by zero.
		if (ProvinceSoldiers(canvas, province) != 0)
		{
			canvas->data[province*7+4687] = drill / ProvinceSoldiers(canvas, province);
		}
	}
}
