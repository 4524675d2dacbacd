/*
 * Chooses orders for a computer clan's provinces by reading and writing the shared integer array
 * canvas->data and the march lists in canvas->marchLists. With func 0 it plans a clan's turn: it
 * stores the clan as turnClan and calls FrontierLevels, revises the clan's state row, sets each
 * owned province's 4689 slot, asks the province mode for the capital's order, and then applies
 * clan-wide checks that can overwrite it. With func 1 it picks one province's order from a budget
 * and the rival that ProvinceInfo mode 8 ranks first. An order is a code at data[index+5212], a
 * target at data[index+5278] and an amount at data[index+5410]. Many branches return as soon as an
 * order is set, so the order of the tests sets their priority.
 */
using System;
using System.Linq;

unsafe partial class Module1
{
    /// <summary>
    /// func 0 treats index as a clan number and func 1 treats it as a province number; any other
    /// value writes nothing.
    /// </summary>
    internal static void ComputerOrders(MainCanvas* canvas, int func, int index)
    {
        int idx;
        int clan, work, budget; int owner, goal;
        int part, force;
        int province, threat;
        int[] route = null;
        int neighbor, candidate, ratio;
        int adjacent;
        int adjacentClan;
        int otherClan;
        int rival;
        int score;
        int destination;
        int multiplier;
        int neighborClan;
        int secondRival;
        int best;
        int hostileCount;
        int amount;
        int maxAmount;
        int bestValue;
        int border;
        int highest, destinationClan;
        int secondThreat;
        int limit;
        if (func == 0)
        {
            // From here index holds the clan's capital, not the clan. multiplier is 2-T moved up
            // by 4 when not positive: T 0 gives 2, T 1 gives 1, T 2 gives 4 and T 3 gives 3.
            canvas->turnClan = index; clan = index; FrontierLevels(canvas, 0); index = Capital(canvas, clan); multiplier = 2 - canvas->T; if (multiplier <= 0) { multiplier = multiplier + 4; }
            // Every slot of the clan's 48-entry row at clan*48+2380 that holds 5 becomes 7 when
            // the hostile clan count beats RandomNumber(2)+1, else 4; with 3 hostile clans and a
            // roll of 1, 3 > 2 gives 7.
            hostileCount = HostileClanCount(canvas, clan); for (idx = 0; idx < 48; idx++) { if (canvas->data[clan * 48 + 2380 + idx] == 5) { if (hostileCount > RandomNumber(canvas, 2) + 1) { canvas->data[clan * 48 + 2380 + idx] = 7; } else { canvas->data[clan * 48 + 2380 + idx] = 4; } } }
            for (province = 0; province < 66; province++)
            {
                if (canvas->data[province * 7 + 4688] != clan) { continue; }
                // Each owned province starts at 2 in its 4689 slot and drops to 0 below.
                canvas->data[province * 7 + 4689] = 2;
                for (idx = 0; idx < 6; idx++)
                {
                    // Six neighbour slots per province at province*6+5585; -1 marks an empty slot,
                    // which this loop skips instead of stopping.
                    work = canvas->data[province * 6 + 5585 + idx];
                    if (work == -1) { continue; }
                    work = canvas->data[work * 7 + 4688];
                    if (work == clan) { continue; }
                    // Any foreign neighbour whose clan's value in this clan's 76 row is at or
                    // below the clan's data[clan+8285] value sets the slot to 0.
                    if (canvas->data[clan * 48 + 76 + work] <= canvas->data[clan + 8285]) { canvas->data[province * 7 + 4689] = 0; }
                }
                // A province that mode 8 ranks as its own top rival is also set to 0.
                if (ProvinceInfo(canvas, 8, 1, province) == province) { canvas->data[province * 7 + 4689] = 0; }
            }
            // The capital's order is first set by the province mode, and the checks below may
            // overwrite it. MarchToRichest with 10 and 999 is tried when the threat province has
            // fewer soldiers than its owner's data[+28] value, the capital holds code 4, and the
            // capital's mode-4 value scaled by (4685 value+16)/12 still trails the threat's; a
            // 4685 value of 8 doubles it.
            ComputerOrders(canvas, 1, index); threat = ProvinceInfo(canvas, 8, 1, index); secondThreat = ProvinceInfo(canvas, 8, 2, index); if (ProvinceSoldiers(canvas, threat) < canvas->data[canvas->data[threat * 7 + 4688] + 28] && canvas->data[index + 5212] == 4 && ProvinceInfo(canvas, 4, index, 0) * (canvas->data[index * 7 + 4685] + 16) / 12 < ProvinceInfo(canvas, 4, threat, 0)) { MarchToRichest(canvas, index, 10, 999); }
            goal = canvas->data[clan + 64632];
            // When goal is weaker than the clan's 64584 province and the capital's code is not 0,
            // a code 7 march toward goal is built. If goal is under half as strong, goal becomes
            // the owned neighbour of goal with most soldiers, or -1. The scan of up to six units
            // sorted by attack stops at the first one whose field 136 is neither goal nor the
            // clan's 64632 province, and the order needs such a unit. Up to six unit ids go into
            // the list at capital*129+1, with their count, min(6, units), at capital*129.
            if (ProvinceInfo(canvas, 4, goal, 0) < ProvinceInfo(canvas, 4, canvas->data[clan + 64584], 0) && canvas->data[index + 5212] != 0) { if (ProvinceInfo(canvas, 4, goal, 0) * 2 < ProvinceInfo(canvas, 4, canvas->data[clan + 64584], 0)) { best = -1; for (idx = 0; idx < 6; idx++) { work = canvas->data[goal * 6 + 5585 + idx]; if (work == -1) { break; } if (canvas->data[work * 7 + 4688] == clan && ProvinceSoldiers(canvas, best) < ProvinceSoldiers(canvas, work)) { best = work; } } goal = best; } route = UnitArray(canvas, 1, index); SortUnitsByAttack(canvas, route); for (idx = 0; idx < 6 && idx < route.Length; idx++) { work = UnitField(canvas, route[idx], 136); if (work == goal) { continue; } if (work == canvas->data[clan + 64632]) { continue; } break; } if (goal != -1 && idx < 6 && idx != route.Length) { canvas->data[index + 5212] = 7; canvas->data[index + 5278] = goal; for (idx = 0; idx < 6 && idx < route.Length; idx++) { canvas->marchLists[index * 129 + idx + 1] = (short)route[idx]; } canvas->marchLists[index * 129] = (short)idx; return; } }
            // With EconomyStrength of at least 500, code 5 is chosen and the turn ends when
            // data[27] is at most 2, or when T is 1 and the capital's 4684 value is under 100;
            // both cases also need data[clan+28] of at least 10.
            if (EconomyStrength(canvas, index) >= 500) { if (canvas->data[27] <= 2 && canvas->data[clan + 28] >= 10) { canvas->data[index + 5212] = 5; return; }
                if (canvas->T == 1 && canvas->data[index * 7 + 4684] < 100 && canvas->data[clan + 28] >= 10) { canvas->data[index + 5212] = 5; return; } }
            // Runs only when attack and defence strengths both trail economy.
            if (AttackStrength(canvas, index) < EconomyStrength(canvas, index) && DefenceStrength(canvas, index) < EconomyStrength(canvas, index)) { if (canvas->T == 1 && canvas->data[index * 7 + 4684] < 200 && canvas->data[index + 5212] != 0 && canvas->data[clan + 28] >= 10) { canvas->data[index + 5212] = 5; return; }
                if (canvas->data[index + 5212] == 10 && canvas->data[index * 7 + 4684] < 200) { MaybeDefend(canvas, index, 30); }
                // For code 1, if marching soldiers times five are below the capital's 4687 value,
                // the march becomes code 4 when data[clan+28] is under five times the stored
                // amount or the list is empty. Otherwise it becomes code 2 with the unit from
                // UnitToReinforce; when that returns -1, the list slot holds -1 and the code stays
                // 1.
                if (canvas->data[index + 5212] == 1) { destination = canvas->data[index + 5278]; destinationClan = canvas->data[destination * 7 + 4688]; if (MarchSoldiers(canvas, index) * 5 < canvas->data[index * 7 + 4687]) { if (canvas->data[clan + 28] < canvas->data[index + 5410] * 5 || canvas->marchLists[index * 129] == 0) { canvas->data[index + 5212] = 4; } else { canvas->marchLists[index * 129 + 1] = (short)UnitToReinforce(canvas, index); if (canvas->marchLists[index * 129 + 1] != -1) { canvas->data[index + 5212] = 2; } } }
                    if (ProvinceInfo(canvas, 4, index, 0) < ProvinceInfo(canvas, 4, threat, 0) && canvas->data[index * 7 + 4684] < 200) { MaybeDefend(canvas, index, 50); }
                    // Code 10 keeps the march destination as target: the destination defends
                    // worse, has a 4685 value under 5 and some soldiers, while the capital has
                    // under 50 soldiers and data[clan+28] exceeds 20.
                    if (DefenceStrength(canvas, destination) < DefenceStrength(canvas, index) && canvas->data[destination * 7 + 4685] < 5 && ProvinceSoldiers(canvas, index) < 50 && ProvinceSoldiers(canvas, destination) > 0 && canvas->data[clan + 28] > 20) { canvas->data[index + 5212] = 10; } } }
            // With no war and the hostile count above RandomNumber(3)+2, the clan picks the
            // neighbouring clan with state 0 whose relation plus a roll is highest. The value kept
            // in highest comes from a second roll. The target slot gets a clan number here, with
            // code 8.
            if (AtWar(canvas, clan) == 0 && hostileCount > RandomNumber(canvas, 3) + 2 && canvas->data[index + 5212] != 0 && canvas->data[clan + 28] > 20) { goal = -1; highest = 0; for (idx = 0; idx < 66; idx++) { if (canvas->data[idx * 7 + 4688] != clan) { continue; } for (work = 0; work < 6; work++) { border = canvas->data[idx * 6 + 5585 + work]; if (border == -1) { break; } otherClan = canvas->data[border * 7 + 4688]; if (otherClan == clan) { continue; }
                        if (canvas->data[clan * 48 + 2380 + otherClan] != 0) { continue; }
                        if (highest < canvas->data[clan * 48 + 76 + otherClan] + RandomNumber(canvas, 32)) { highest = canvas->data[clan * 48 + 76 + otherClan] + RandomNumber(canvas, 32); goal = otherClan; } } } if (goal != -1) { canvas->data[index + 5212] = 8; canvas->data[index + 5278] = goal; return; } }
            // The same search with the opposite choice: with no hostile clans, T below 2 and clan
            // soldiers scaled by (RandomNumber(3)+4)/4 under data[clan+28] (100 soldiers with a
            // roll of 1 count as 125), the neighbouring clan with state 9 and the lowest relation
            // plus roll gets code 9.
            if (hostileCount == 0 && canvas->T < 2 && ClanSoldiers(canvas, clan) * (RandomNumber(canvas, 3) + 4) / 4 < canvas->data[clan + 28]) { goal = -1; bestValue = 999; for (idx = 0; idx < 66; idx++) { if (canvas->data[idx * 7 + 4688] != clan) { continue; } for (work = 0; work < 6; work++) { adjacent = canvas->data[idx * 6 + 5585 + work]; if (adjacent == -1) { break; } adjacentClan = canvas->data[adjacent * 7 + 4688]; if (adjacentClan == clan) { continue; }
                        if (canvas->data[clan * 48 + 2380 + adjacentClan] != 9) { continue; }
                        if (bestValue > canvas->data[clan * 48 + 76 + adjacentClan] + RandomNumber(canvas, 32)) { bestValue = canvas->data[clan * 48 + 76 + adjacentClan] + RandomNumber(canvas, 32); goal = adjacentClan; } } } if (goal != -1) { canvas->data[index + 5212] = 9; canvas->data[index + 5278] = goal; return; } }
            if (DefenceStrength(canvas, index) >= AttackStrength(canvas, index) || EconomyStrength(canvas, index) >= AttackStrength(canvas, index)) { AttackStrength(canvas, index); }
            // Code 1 starts from the capital when soldiers times multiplier are below
            // data[clan+28], the 4687 value is under 1.5 times the soldiers, the code is not 0 and
            // the 4689 slot is 0. Integer division runs first in threat/2*5, so a threat value of
            // 41 counts as 100.
            if (ProvinceSoldiers(canvas, index) * multiplier < canvas->data[clan + 28] && canvas->data[index * 7 + 4687] * 2 < ProvinceSoldiers(canvas, index) * 3 && canvas->data[index + 5212] != 0 && canvas->data[index * 7 + 4689] == 0) { if (ProvinceInfo(canvas, 4, threat, 0) * 2 < ProvinceInfo(canvas, 4, index, 0) && IsNeighbour(canvas, index, canvas->data[clan + 64584]) != 0) { canvas->data[index + 5212] = 1; canvas->data[index + 5278] = canvas->data[clan + 64584]; ChooseMarchers(canvas, 0, index, 65535); } else if (ProvinceInfo(canvas, 4, threat, 0) / 2 * 5 < ProvinceInfo(canvas, 4, index, 0)) { canvas->data[index + 5212] = 1; canvas->data[index + 5278] = threat; ChooseMarchers(canvas, 0, index, 65535); } }
            // Skipped when the capital is the clan's 64632 province; returns only when
            // MarchToRichest reports 1.
            if (canvas->data[clan + 64632] != index && MarchToRichest(canvas, index, canvas->data[index * 7 + 4684], 5) == 1) { return; }
            // && binds tighter than ||, so code 4 always enters and code 5 enters only with Growth
            // under 4.
            if (canvas->data[index + 5212] == 4 || canvas->data[index + 5212] == 5 && Growth(canvas, index) < 4) {
                // 9999 marks that no province was found. The loop stops at once if data[clan+28]
                // is under 130.
                bestValue = 9999;
                for (idx = 0; idx < 66; idx++)
                {
                    if (canvas->data[clan + 28] < 130) { break; }
                    if (canvas->data[idx + 64680] != 2) { continue; }
                    if (canvas->data[clan * 48 + 2380 + canvas->data[idx * 7 + 4688]] >= 7) { continue; }
                    // Candidates are flagged 2 in the 64680 table, have an owner whose state in
                    // this row is under 7, and have under a third of the capital's GovernStrength.
                    // The score is the 4685 value plus soldiers, halved for the clan's 64584
                    // province.
                    if (GovernStrength(canvas, idx) * 3 < GovernStrength(canvas, index)) { score = canvas->data[idx * 7 + 4685] + ProvinceSoldiers(canvas, idx); if (canvas->data[clan + 64584] == idx) { score = score / 2; }
                        // The target is written during the search, so the lowest score found last
                        // stays.
                        if (bestValue > score) { bestValue = score; canvas->data[index + 5278] = idx; } }
                }
                if (bestValue != 9999) { canvas->data[index + 5212] = 10; return; } }
            // ChooseMarchers mode 1 fills the list. The first listed unit whose field 136 differs
            // from the clan's 64632 province switches the capital to code 7 toward that province.
            // The scan stops instead once that province has 5 or fewer soldiers.
            if (canvas->data[index + 5212] == 4) { ChooseMarchers(canvas, 1, index, 65535); for (idx = 1; idx <= canvas->marchLists[index * 129]; idx++) { if (ProvinceSoldiers(canvas, canvas->data[clan + 64632]) <= 5) { break; }
                    if (UnitField(canvas, canvas->marchLists[index * 129 + idx], 136) != canvas->data[clan + 64632]) { canvas->data[index + 5212] = 7; canvas->data[index + 5278] = canvas->data[clan + 64632]; return; } }
                // When the relation toward the threat's owner tops the threshold by over 20 and
                // MarchToFrontier succeeds, the amount is halved: 30 becomes 15.
                if (canvas->data[clan * 48 + 76 + canvas->data[threat * 7 + 4688]] > canvas->data[clan + 8285] + 20 && MarchToFrontier(canvas, index) == 1) { canvas->data[index + 5410] = canvas->data[index + 5410] / 2; return; }
                if (canvas->data[clan + 28] > 100 && Growth(canvas, index) > 2) { canvas->data[index + 5212] = 5; } } }
        if (func == 1)
        {
            // part is the owner's mode-1 value, square-rooted at the capital, plus 3, plus 2 more
            // when T is at least 2.
            owner = canvas->data[index * 7 + 4688]; part = ProvinceInfo(canvas, 1, 0, owner); if (Capital(canvas, owner) == index) { part = IntSqrt(canvas, part); }
            part = part + 3; if (canvas->T >= 2) { part = part + 2; }
            // budget is four times the owner's data[+28] over part. With 100 there, a mode-1 value
            // of 9, T 0 and no capital, part is 12 and budget 33; at the capital part is 6 and
            // budget 66.
            budget = canvas->data[owner + 28] * 4 / part; rival = ProvinceInfo(canvas, 8, 1, index); secondRival = ProvinceInfo(canvas, 8, 2, index); if (rival == index)
            {
                if (canvas->data[index * 7 + 4689] != 2 && ProvinceSoldiers(canvas, index) > 0 && MarchToFrontier(canvas, index) == 1) { return; }
                // Code 5 needs a 4689 slot of 0, the owner's mode-1 (1,1) value/10 plus a third of
                // 4684 under budget, and 4684 under 300; otherwise code 6 when 4685 is 0, else
                // code 4.
                if (canvas->data[index * 7 + 4689] == 0 && ProvinceInfo(canvas, 1, 1, owner) / 10 + canvas->data[index * 7 + 4684] / 3 < budget && canvas->data[index * 7 + 4684] < 300) { canvas->data[index + 5212] = 5; }
                else if (canvas->data[index * 7 + 4685] == 0) { canvas->data[index + 5212] = 6; }
                else { canvas->data[index + 5212] = 4; }
            }
            else { if (canvas->data[index * 7 + 4689] == 4) { canvas->data[index + 5212] = 4; } else { ratio = ProvinceInfo(canvas, 4, rival, 0) * 16 / (ProvinceInfo(canvas, 4, index, 0) * (canvas->data[index * 7 + 4685] + 32) / 32 + 1);
                    // Slots 0, 2 and 3 facing a rival with ratio above 16 take this branch, and
                    // every path in it returns.
                    if (canvas->data[index * 7 + 4689] == 0 || canvas->data[index * 7 + 4689] == 2 || canvas->data[index * 7 + 4689] == 3) { if (ratio > 16) {
                            // && binds first, so a 4689 value of 3 alone tries MarchToRichest. At
                            // the capital it needs ratio above 18 plus a tenth of 4685, and either
                            // ratio above 22 or a non-zero 4685.
                            if ((canvas->data[index * 7 + 4689] == 3 || Capital(canvas, owner) == index && ratio > canvas->data[index * 7 + 4685] / 10 + 18 && (ratio > 22 || canvas->data[index * 7 + 4685] != 0)) && MarchToRichest(canvas, index, 0, 999) == 1) { return; }
                            if (canvas->data[index * 7 + 4685] == 0) { canvas->data[index + 5212] = 6; return; }
                            // Sets data[index+5344] to 1 only when AttackWeakest succeeds with all
                            // soldiers and a threshold 50 lower, and soldiers stay under budget;
                            // otherwise code 4.
                            if (canvas->data[index * 7 + 4689] == 3) { if (AttackWeakest(canvas, index, ProvinceSoldiers(canvas, index), canvas->data[owner + 8285] - 50) == 1 && ProvinceSoldiers(canvas, index) < budget) { canvas->data[index + 5344] = 1; return; } canvas->data[index + 5212] = 4; return; }
                            if (canvas->data[index * 7 + 4685] < 80 && ProvinceInfo(canvas, 3, 6, index) < budget && canvas->data[index * 7 + 4685] * 100 < ProvinceSoldiers(canvas, index) * EconomyStrength(canvas, index)) { canvas->data[index + 5212] = 6; return; }
                            // With under two soldiers, budget under 20 gives code 4. Otherwise
                            // code 2 with amount 2 needs a reinforcing unit whose field 144 is
                            // below 97.
                            if (ProvinceSoldiers(canvas, index) < 2) { if (budget < 20) { canvas->data[index + 5212] = 4; return; }
                                canvas->marchLists[index * 129 + 1] = (short)UnitToReinforce(canvas, index); if (canvas->marchLists[index * 129 + 1] != -1 && UnitField(canvas, canvas->marchLists[index * 129 + 1], 144) < 97) { canvas->data[index + 5212] = 2; canvas->data[index + 5410] = 2; return; } }
                            // Guards the division by soldiers just below.
                            if (ProvinceSoldiers(canvas, index) == 0) { canvas->data[index + 5212] = 4; return; }
                            // The code 3 amount is min(budget*6/soldiers, ProvinceInfo(2,3)).
                            // Budget 60 with 12 soldiers gives 30, used only when above 10.
                            limit = Math.Min(budget * 6 / ProvinceSoldiers(canvas, index), ProvinceInfo(canvas, 2, 3, index)); maxAmount = limit; if (maxAmount > 10) { canvas->data[index + 5212] = 3; canvas->data[index + 5410] = maxAmount; return; }
                            canvas->data[index + 5212] = 4; return; } }
                    force = ProvinceInfo(canvas, 4, index, 0) * (canvas->data[index * 7 + 4685] + 32) / 32; force = ProvinceSoldiers(canvas, index) * (force - ProvinceInfo(canvas, 4, rival, 0)) / (force + 1); if (ProvinceSoldiers(canvas, index) < force * 2) { force = ProvinceSoldiers(canvas, index) / 2; }
                    // force becomes all soldiers. The capital sets 5344 to 1. A mode-8 count above
                    // 1 outside slot 3 clears it and cuts force to three fifths: 50 soldiers give
                    // 30.
                    force = ProvinceSoldiers(canvas, index); if (Capital(canvas, owner) == index) { canvas->data[index + 5344] = 1; } if (ProvinceInfo(canvas, 8, 0, index) > 1 && canvas->data[index * 7 + 4689] != 3) { force = force * 3 / 5; canvas->data[index + 5344] = 0; }
                    // candidate ends as the last neighbour that is a capital whose clan has state
                    // under 8 and relation under 128. Its relation must also be at most the
                    // threshold minus 30 unless LeastLikedNeighbour returns it.
                    candidate = -1; for (part = 0; part < 6; part++) { neighbor = canvas->data[index * 6 + 5585 + part]; if (neighbor == -1) { continue; }
                        if (IsCapital(canvas, neighbor) == 0) { continue; }
                        neighborClan = canvas->data[neighbor * 7 + 4688]; if (canvas->data[owner * 48 + 2380 + neighborClan] >= 8 || canvas->data[owner * 48 + 76 + neighborClan] >= 128) { continue; }
                        if (canvas->data[owner * 48 + 76 + neighborClan] > canvas->data[owner + 8285] - 30 && LeastLikedNeighbour(canvas, index) != neighbor) { continue; }
                        candidate = neighbor; }
                    // Code 1 against the candidate needs 26 up to half-budget soldiers, a 4689
                    // value of 1 or a capital, and the candidate's mode-4 value under three
                    // quarters of this province's.
                    if (ProvinceSoldiers(canvas, index) < budget / 2 && ProvinceSoldiers(canvas, index) > 25 && candidate != -1) { if (canvas->data[index * 7 + 4689] == 1 || IsCapital(canvas, index) != 0) { if (ProvinceInfo(canvas, 4, candidate, 0) * 4 < ProvinceInfo(canvas, 4, index, 0) * 3) { canvas->data[index + 5212] = 1; canvas->data[index + 5278] = candidate; ChooseMarchers(canvas, 0, index, 65535); return; } } }
                    // amount is min(force, budget). After AttackWeakest succeeds, the method
                    // returns when the slot is non-zero or economy/20 is below 4684, and the
                    // stored target has soldiers or T is 1. The else pairs with that inner test:
                    // slot 0 with economy/20 not below 4684 gives code 5 once budget tops 10.
                    if (canvas->data[index * 7 + 4689] == 0 || canvas->data[index * 7 + 4689] == 1 || canvas->data[index * 7 + 4689] == 3) { if (budget > 4 && force > 4 && canvas->data[index * 7 + 4685] > 0 && candidate == -1) { amount = force < budget ? force : budget; if (AttackWeakest(canvas, index, amount, canvas->data[owner + 8285] + 10) == 1) { if (canvas->data[index * 7 + 4689] != 0 || EconomyStrength(canvas, index) / 20 < canvas->data[index * 7 + 4684]) { if (ProvinceSoldiers(canvas, canvas->data[index + 5278]) > 0 || canvas->T == 1) { return; } }
                                else if (budget > 10) { canvas->data[index + 5212] = 5; return; } } } }
                    // Code 10 against the second rival needs, among other tests, budget above 100
                    // and the 4687 value under twice the soldiers.
                    if (canvas->data[index * 7 + 4689] == 0 || canvas->data[index * 7 + 4689] == 1) { if (EconomyStrength(canvas, index) / 40 < canvas->data[index * 7 + 4684] && ProvinceInfo(canvas, 4, rival, 0) < ProvinceInfo(canvas, 4, index, 0) * (canvas->data[index * 7 + 4685] + 64) / 64 && GovernStrength(canvas, secondRival) * 2 < GovernStrength(canvas, index) && ProvinceInfo(canvas, 4, index, 0) * 4 < ProvinceInfo(canvas, 4, secondRival, 0) * 5 && canvas->data[index * 7 + 4687] < ProvinceSoldiers(canvas, index) * 2 && budget > 100) { canvas->data[index + 5212] = 10; canvas->data[index + 5278] = secondRival; return; } }
                    // Reinforcing is tried when soldiers are under half the 4687 value or that
                    // value exceeds 35.
                    if (canvas->data[index * 7 + 4689] == 0 || canvas->data[index * 7 + 4689] == 1 || canvas->data[index * 7 + 4689] == 2) { if (ProvinceInfo(canvas, 1, 1, owner) / 10 + 100 < budget) { if (ProvinceSoldiers(canvas, index) * 2 < canvas->data[index * 7 + 4687] || canvas->data[index * 7 + 4687] > 35) {
                                canvas->marchLists[index * 129 + 1] = (short)UnitToReinforce(canvas, index);
                                if (canvas->marchLists[index * 129 + 1] != -1)
                                {
                                    // The unit is asked for again, and the slot takes the newer
                                    // answer.
                                    canvas->data[index + 5212] = 2; canvas->marchLists[index * 129 + 1] = (short)UnitToReinforce(canvas, index);
                                    // The amount is the smallest of budget/8, soldiers+10, the
                                    // unit's ProvinceInfo(2,2) and 99 minus its field 144. Budget
                                    // 400, 20 soldiers and a field of 80 give at most min(50, 30,
                                    // 19) = 19.
                                    canvas->data[index + 5410] = budget / 8 < ProvinceSoldiers(canvas, index) + 10 ? budget / 8 : ProvinceSoldiers(canvas, index) + 10;
                                    canvas->data[index + 5410] = canvas->data[index + 5410] < ProvinceInfo(canvas, 2, 2, canvas->marchLists[index * 129 + 1]) ? canvas->data[index + 5410] : ProvinceInfo(canvas, 2, 2, canvas->marchLists[index * 129 + 1]);
                                    canvas->data[index + 5410] = canvas->data[index + 5410] < 99 - UnitField(canvas, canvas->marchLists[index * 129 + 1], 144) ? canvas->data[index + 5410] : 99 - UnitField(canvas, canvas->marchLists[index * 129 + 1], 144);
                                    // An amount above a quarter of soldiers always returns, after
                                    // a possible change to code 4 or 5. A smaller one falls
                                    // through, and code 3 or 4 below replaces code 2.
                                    if (canvas->data[index + 5410] > ProvinceSoldiers(canvas, index) / 4) {
                                        if (ProvinceInfo(canvas, 1, 1, owner) / 3 < ProvinceInfo(canvas, 1, 2, owner) + canvas->data[index + 5410] + 50) { if (Growth(canvas, index) == 0) { canvas->data[index + 5212] = 4; }
                                            else { canvas->data[index + 5212] = 5; } } return;
                                    }
                                }
                            }
                            if (canvas->data[index * 7 + 4687] < 40)
                            {
                                // Amount is min(budget*4/(soldiers+1), ProvinceInfo(2,3)), and the
                                // +1 covers zero soldiers.
                                canvas->data[index + 5212] = 3; canvas->data[index + 5410] = budget * 4 / (ProvinceSoldiers(canvas, index) + 1) < ProvinceInfo(canvas, 2, 3, index) ? budget * 4 / (ProvinceSoldiers(canvas, index) + 1) : ProvinceInfo(canvas, 2, 3, index); return;
                            }
                            canvas->data[index + 5212] = 4; return;
                        }
                    }
                    // Code 6 when 4685 is 0. For slot 0, budget above 30/(Growth+1)*10 (Growth 2
                    // gives 100) chooses code 6 if ratio tops 12 and (3,6) is under budget, else
                    // code 5.
                    if (canvas->data[index * 7 + 4685] == 0) { canvas->data[index + 5212] = 6; }
                    else if (canvas->data[index * 7 + 4689] == 0 && 30 / (Growth(canvas, index) + 1) * 10 < budget) { if (ratio > 12 && ProvinceInfo(canvas, 3, 6, index) < budget) { canvas->data[index + 5212] = 6; }
                        else { canvas->data[index + 5212] = 5; } }
                    else
                    {
                        // Code 2 is written before the unit is known. With no unit or a field 144
                        // of 97 or more, the code is replaced below, but the list slot keeps the
                        // unit.
                        if (ProvinceSoldiers(canvas, index) < 2 && canvas->data[owner + 28] > 10) {
                            canvas->data[index + 5212] = 2; canvas->marchLists[index * 129 + 1] = (short)UnitToReinforce(canvas, index); if (canvas->marchLists[index * 129 + 1] != -1 && UnitField(canvas, canvas->marchLists[index * 129 + 1], 144) < 97) { canvas->data[index + 5410] = 2; return; } }
                        // Below ratio 15, code 5 pairs growth with budget: above 10 with over 20,
                        // above 5 with over 50, or above 2 with over 100.
                        if (ratio < 15) { if (Growth(canvas, index) > 10 && budget > 20 || Growth(canvas, index) > 5 && budget > 50 || Growth(canvas, index) > 2 && budget > 100) { canvas->data[index + 5212] = 5; return; } }
                        // Every case not settled above ends with code 4.
                        canvas->data[index + 5212] = 4;
                    }
                }
            }
        }
    }
}
