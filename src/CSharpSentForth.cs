/*
 * Runs a solitaire card game. Each mission card (a Jack, Queen or King) is met by choosing Pack
 * cards whose count reaches a Difficulty and whose values sum exactly to a Target. Rules holds the
 * skill table, the mission texts and the shared random source. Journey holds every deck and the
 * per-mission modifiers: Start or Practice deals, Next draws each mission and its complications,
 * and Commit or Ability change state between draws. Session keeps the experience bank, owned
 * skills and a log, and credits a finished Journey once; Tests checks the rules against fixed
 * Practice deals, and CardButton paints one card face.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SentForth
{
    public class Card
    {
        /// <summary>
        /// S is the suit index 0–3 in the symbol order used by Label, with 4 marking a Joker; V is
        /// the rank, 1 for Ace through 13 for King. High asks an Ace to count 11 under Flexible
        /// Provision and is cleared by Journey.Next.
        /// </summary>
        public int S, V; public bool High;
        /// <summary>
        /// The parameterless constructor lets XmlSerializer rebuild cards when a Session is read
        /// back.
        /// </summary>
        public Card() { }
        public Card(int s, int v) { S = s; V = v; }
        public bool Joker { get { return S == 4; } }
        /// <summary>
        /// Id identifies a card across decks, so MeasureId and ExtraId keep pointing at it through
        /// refills and serialization; the two Jokers differ only by V (1 and 2).
        /// </summary>
        public string Id { get { return S + ":" + V; } }
        /// <summary>
        /// The conditional binds looser than the concatenation, so a Joker shows only the word,
        /// while other cards get a rank plus a suit symbol; the symbol lookup is never reached for
        /// S == 4.
        /// </summary>
        public string Label { get { return Joker ? "SETBACK" : (V == 1 ? "A" : V == 11 ? "J" : V == 12 ? "Q" : V == 13 ? "K" : V.ToString()) + new string[] { "♠", "♣", "♦", "♥" }[S]; } }
    }

    public class Skill
    {
        public string Name, Text; public int Cost;
        public Skill(string n, int c, string t) { Name = n; Cost = c; Text = t; }
    }

    public static class Rules
    {
        /// <summary>
        /// Positions in this array are the skill ids used by Journey.Enabled, Used, Ready and
        /// Ability and by Session.Owned. Ids 3–5 are read directly by Journey's properties, and
        /// 6–11 are the once-per-journey actions that Ability accepts.
        /// </summary>
        public static Skill[] Skills = new Skill[] {
        new Skill("Read the Road",2,"Passive: the top Mission card is visible."),
        new Skill("Watch the Weather",2,"Passive: the top Complication card is visible."),
        new Skill("Know Your Supplies",2,"Passive: the top Supply card is visible, including Jokers."),
        new Skill("Pack Wisely",4,"Passive: begin each journey with seven Pack slots and seven Resources."),
        new Skill("Flexible Provision",3,"Passive: choose 1 or 11 for each Ace Resource. Restricted Aces still contribute zero."),
        new Skill("Familiar Errands",4,"Passive: Jack base Difficulty is zero. Complication Difficulty still applies."),
        new Skill("Repack",3,"Once per journey: return selected non-Joker Pack cards to the bottom of Supply in slot order, then refill empty slots."),
        new Skill("Find Another Route",3,"Once per journey: return one Complication to the bottom of its deck and draw a replacement. Recalculate the mission."),
        new Skill("Accept Assistance",4,"Once per journey: shuffle one Pack Joker into Supply and draw into its freed slot. The Joker can return."),
        new Skill("Measure Carefully",3,"Once per journey: adjust one selected, non-restricted Resource by +1 or -1 (minimum zero), after choosing Ace values."),
        new Skill("An Extra Pair of Hands",4,"Once per journey: one selected Resource counts as two cards toward Difficulty; its contribution is counted once."),
        new Skill("Open Passage",5,"Once per journey: matching-suit Resources contribute normally this attempt. Matching Complications still add Difficulty.")};
        /// <summary>
        /// Indexed by suit, then by rank minus 11, so only Jacks, Queens and Kings have entries;
        /// Title and Scene take only a mission card or null.
        /// </summary>
        static string[][] Names = {
new[]{"Find the Safe Footpath","Letters Across the Hills","Relief Beyond the Pass"},
new[]{"Repair a Neighbor's Shelter","Prepare the Meeting Place","Restore the Village Well"},
new[]{"Carry the Shared Offering","Supply the Long Road","Provision the Winter Store"},
new[]{"Bring Bread to a Household","Accompany the Lonely Traveler","Welcome the Displaced"}};
        static string[][] Scenes = {
new[]{"Guide a traveler around a damaged road.","Carry encouragement to a distant gathering.","Bring supplies to an isolated village."},
new[]{"Help make a damaged home safe again.","Make room for a community to gather.","Organize help for a demanding shared task."},
new[]{"Deliver provisions entrusted to your care.","Prepare a resting place for weary travelers.","Help a community prepare for lean days."},
new[]{"Share a meal with a family in need.","Help someone reach a welcoming home.","Prepare shelter for families far from home."}};
        /// <summary>
        /// One shared generator, so every shuffle in a run draws from a single sequence.
        /// </summary>
        public static Random Random = new Random();
        public static string Title(Card c) { return c == null ? "Ready to be sent forth" : Names[c.S][c.V - 11]; }
        public static string Scene(Card c) { return c == null ? "Choose a journey to begin." : Scenes[c.S][c.V - 11]; }
        /// <summary>
        /// In-place Fisher–Yates shuffle: each position from the end swaps with a random position
        /// at or before it.
        /// </summary>
        public static void Shuffle<T>(List<T> a) { for (int i = a.Count - 1; i > 0; i--) { int j = Random.Next(i + 1); var t = a[i]; a[i] = a[j]; a[j] = t; } }
        /// <summary>
        /// Decks are drawn from the front and cards are returned with Add to the back, so the
        /// bottom of a deck in the skill texts is the list's end. Returns null on an empty deck,
        /// which Next and Fill check for.
        /// </summary>
        public static Card Draw(List<Card> a) { if (a.Count == 0) return null; var c = a[0]; a.RemoveAt(0); return c; }
    }

    public class Journey
    {
        /// <summary>
        /// Mode is compared as text: "Practice" adds a hint after the first resolution, and only
        /// "Campaign" earns bank credit in Session.Credit.
        /// </summary>
        public string Mode = "Campaign", Message = string.Empty;
        /// <summary>
        /// Both arrays are indexed by skill id. Next never clears Used, which is what makes the
        /// actions once per journey.
        /// </summary>
        public bool[] Enabled = new bool[12], Used = new bool[12];
        /// <summary>
        /// Over stops commits and abilities; Credited lets Session.Credit count a journey at most
        /// once.
        /// </summary>
        public bool Rough, Over, Credited;
        public Card Mission;
        /// <summary>
        /// Missions holds undrawn mission cards, Road the complications, Supply the resource draw
        /// pile, and Obstacles the complications on the current mission. Pack is the hand, with
        /// null marking an empty slot, and Completed and Spent collect resolved cards.
        /// </summary>
        public List<Card> Missions = new List<Card>(), Road = new List<Card>(), Supply = new List<Card>(), Obstacles = new List<Card>(),
            Completed = new List<Card>(), Spent = new List<Card>(), Pack = new List<Card>();
        public int Resolved;
        /// <summary>
        /// These hold the per-mission modifiers from Measure Carefully (card Id and Delta), An
        /// Extra Pair of Hands (card Id) and Open Passage. Next resets all of them.
        /// </summary>
        public string MeasureId = string.Empty, ExtraId = string.Empty;
        public int Delta;
        public bool Passage;
        public Journey() { }
        /// <summary>
        /// Pack Wisely (skill 3) raises the hand to seven slots; Start reads this when dealing.
        /// </summary>
        public int Slots { get { return Enabled[3] ? 7 : 6; } }
        public int Difficulty
        {
            get
            {
                if (Mission == null) return 0;
                // Base Difficulty is rank minus 10 (Jack 1, Queen 2, King 3), which Familiar
                // Errands lowers to zero for Jacks. Each complication adds 1, or 2 when it shares
                // the mission's suit. Example: K♥ with 4♣ gives 3 + 1 = 4.
                return Math.Max(0, Mission.V - 10 - (Enabled[5] && Mission.V == 11 ? 1 : 0)) + Obstacles.Sum(c => 1 + (c.S == Mission.S ? 1 : 0));
            }
        }
        /// <summary>
        /// An Ace complication counts 11 here. Example: K♥ with 4♣ needs 13 + 4 = 17.
        /// </summary>
        public int Target { get { return Mission == null ? 0 : Mission.V + Obstacles.Sum(c => c.V == 1 ? 11 : c.V); } }
        /// <summary>
        /// Gate for every skill: the journey is not over, the skill is trained, and it has not been
        /// used this journey.
        /// </summary>
        public bool Ready(int i) { return !Over && Enabled[i] && !Used[i]; }
        /// <summary>
        /// A card can still be selected to meet the count while restricted, but it adds nothing to
        /// the total.
        /// </summary>
        public bool Restricted(Card c) { return Mission != null && !Passage && c.S == Mission.S; }
        public int Value(Card c)
        {
            // Order matters: missing, Joker or restricted cards give zero first, then the Ace
            // choice applies, then the Measure Carefully delta, floored at zero. Example: 2♠ with
            // Delta +1 gives 3.
            if (c == null || c.Joker || Restricted(c)) return 0;
            int v = c.V == 1 && Enabled[4] && c.High ? 11 : c.V;
            return Math.Max(0, v + (c.Id == MeasureId ? Delta : 0));
        }
        /// <summary>
        /// The Extra Pair of Hands card counts as two slots toward Difficulty, while Total still
        /// adds its value once.
        /// </summary>
        public int Count(IEnumerable<int> indices) { return indices.Sum(i => Pack[i].Id == ExtraId ? 2 : 1); }
        public int Total(IEnumerable<int> indices) { return indices.Sum(i => Value(Pack[i])); }
        /// <summary>
        /// Checks the whole Pack, not a selection: all non-Joker cards, plus one if Extra Pair of
        /// Hands is set or still ready, must reach Difficulty. It does not ask whether any subset
        /// hits Target.
        /// </summary>
        public bool CanAttempt { get { int sel = Pack.Where(c => c != null && !c.Joker).Count(); return sel + ((Pack.Any(c => c != null && c.Id == ExtraId) || Ready(10)) && sel > 0 ? 1 : 0) >= Difficulty; } }

        public static Journey Start(string mode, bool[] training, bool rough)
        {
            // Training is cloned, so later changes to the caller's array do not reach this
            // Journey.
            var g = new Journey(); g.Mode = mode; g.Enabled = (bool[])training.Clone(); g.Rough = rough;
            // Builds 12 mission cards (J, Q, K of each suit) and 40 Supply cards (Ace to 10 of
            // each suit).
            for (int s = 0; s < 4; s++) { for (int v = 11; v <= 13; v++) g.Missions.Add(new Card(s, v)); for (int v = 1; v <= 10; v++) g.Supply.Add(new Card(s, v)); }
            // Road gets one complication per mission plus one per King that draws two. 13 covers
            // only K♣ normally, and 16 covers all four Kings on Rough Roads.
            Rules.Shuffle(g.Missions); Rules.Shuffle(g.Supply); for (int i = 0; i < (rough ? 16 : 13); i++) g.Road.Add(Rules.Draw(g.Supply));
            for (int i = 0; i < g.Slots; i++) g.Pack.Add(Rules.Draw(g.Supply));
            // Jokers join Supply only after Road and Pack are dealt, so they never start in hand
            // or become complications; the first mission is then drawn.
            g.Supply.Add(new Card(4, 1)); g.Supply.Add(new Card(4, 2)); Rules.Shuffle(g.Supply); g.Next(); return g;
        }
        public static Journey Practice()
        {
            // Starts a normal journey and then replaces its decks with a fixed deal, discarding
            // the mission drawn by Start.
            var g = Start("Practice", new bool[12], false); var deck = new List<Card>();
            for (int s = 0; s < 4; s++) for (int v = 1; v <= 10; v++) deck.Add(new Card(s, v));
            // K♥ then J♠ come first, and the remaining missions keep a fixed, unshuffled order.
            g.Missions.Clear(); g.Missions.Add(new Card(3, 13)); g.Missions.Add(new Card(0, 11)); for (int s = 0; s < 4; s++) for (int v = 11; v <= 13; v++) if (!(s == 3 && v == 13) && !(s == 0 && v == 11)) g.Missions.Add(new Card(s, v));
            g.Pack = new List<Card> { new Card(0, 2), new Card(0, 8), new Card(1, 7), new Card(3, 3), new Card(2, 9), new Card(2, 5) };
            // first becomes the top of Supply in this order, so the refill after the opening
            // commit is predictable: slots 0–3 receive 7♥, the Joker, 4♠ and 2♦.
            g.Road = new List<Card> { new Card(1, 4), new Card(2, 3) }; var first = new List<Card> { new Card(3, 7), new Card(4, 1), new Card(0, 4), new Card(2, 2) };
            // Removes every card already placed so nothing is duplicated, then shuffles the rest
            // to fill the Road to 13 and form the Supply; the second Joker goes at the very
            // bottom.
            deck.RemoveAll(c => g.Pack.Concat(g.Road).Concat(first).Any(x => x.Id == c.Id)); Rules.Shuffle(deck);
            while (g.Road.Count < 13) g.Road.Add(Rules.Draw(deck)); g.Supply = first.Concat(deck).Concat(new[] { new Card(4, 2) }).ToList(); g.Obstacles.Clear(); g.Next(); g.Message = "Practice: select 2♠, 8♠, 7♣, and 3♥. Four cards contribute exactly 17."; return g;
        }
        public void Next()
        {
            // Clears every per-mission modifier and each Ace choice in hand before drawing, since
            // they apply to one attempt only.
            MeasureId = ExtraId = string.Empty; Delta = 0; Passage = false; foreach (var c in Pack) if (c != null) c.High = false;
            // With no mission left the journey ends here, after all 12 missions are resolved.
            Mission = Rules.Draw(Missions); if (Mission == null) { Over = true; Message = "Journey ended. Completed " + Completed.Count + " of 12 missions."; return; } Obstacles.Clear();
            // A King draws two complications on Rough Roads or when it is a club (S == 1),
            // otherwise a mission draws one. Road is sized in Start to cover this, so an empty
            // Road here throws.
            int n = Mission.V == 13 && (Rough || Mission.S == 1) ? 2 : 1; for (int i = 0; i < n; i++) { var c = Rules.Draw(Road); if (c == null) throw new Exception("Complication deck exhausted unexpectedly."); Obstacles.Add(c); }
            Message = "Select resources to meet both requirements.";
        }
        /// <summary>
        /// Refills empty slots from the top of Supply in slot order; if Supply runs out, the slot
        /// stays null.
        /// </summary>
        public void Fill() { for (int i = 0; i < Pack.Count; i++) if (Pack[i] == null) Pack[i] = Rules.Draw(Supply); }
        public bool Commit(List<int> ix)
        {
            // Refuses the attempt without changing anything when the journey is over or the
            // selection is empty. It also refuses a repeated index, an index outside the Pack, an
            // empty slot, a Joker, or a count below Difficulty.
            if (Over || ix.Count == 0 || ix.Distinct().Count() != ix.Count || ix.Any(i => i < 0 || i >= Pack.Count || Pack[i] == null || Pack[i].Joker) || Count(ix) < Difficulty) return false;
            // Success needs exactly the Target. In Practice, 2♠ + 8♠ + 7♣ + 3♥ (restricted, 0) =
            // 17 succeeds.
            int total = Total(ix), target = Target; bool ok = total == target; string ms = Mission.Label + ": " + (ok ? "completed" : "missed") + " (" + total + " / " + target + "). ";
            foreach (var i in ix) { Spent.Add(Pack[i]); Pack[i] = null; }
            // On success the complications go under Supply and can return as Resources; on a miss
            // the mission and its complications are spent with the chosen cards.
            Resolved++; if (ok) { Completed.Add(Mission); Supply.AddRange(Obstacles); } else { Spent.Add(Mission); Spent.AddRange(Obstacles); }
            // The hand is refilled before the next draw, and the result text is put in front of
            // the message Next just set.
            Obstacles.Clear(); Fill(); Next(); Message = ms + Message; if (Mode == "Practice" && Resolved == 1) Message += " Practice: select 9♦ and 5♦ for a total of 14."; return true;
        }
        /// <summary>
        /// Ending early keeps Completed as it is; Session.Credit pays out only once Over is set.
        /// </summary>
        public void End() { if (!Over) { Over = true; Message = "Journey ended. " + Completed.Count + " missions completed. Rest, prepare, and begin again."; } }
        public bool Ability(int id, List<int> ix, int choice = 0)
        {
            // Only active skills 6–11 are accepted. Any failed check returns false before Used is
            // set, so the skill stays available.
            if (id < 6 || id > 11 || !Ready(id)) return false;
            // Repack puts the chosen cards under Supply in ascending slot order, and Fill draws
            // replacements from the top, so they come back only after the rest of Supply.
            if (id == 6) { if (ix.Count == 0 || ix.Any(i => i < 0 || i >= Pack.Count || Pack[i] == null || Pack[i].Joker)) return false; foreach (var i in ix.OrderBy(i => i)) { Supply.Add(Pack[i]); Pack[i] = null; } Fill(); }
            // The complication goes under the Road and the top Road card replaces it; with an
            // empty Road the same card comes straight back. Difficulty and Target are computed
            // properties, so they follow at once.
            if (id == 7) { if (choice < 0 || choice >= Obstacles.Count) return false; Road.Add(Obstacles[choice]); Obstacles[choice] = Rules.Draw(Road); }
            // Only the first Joker in slot order is taken. Because Supply is reshuffled with it
            // inside, the draw can bring the same Joker back.
            if (id == 8) { int i = Pack.FindIndex(c => c != null && c.Joker); if (i < 0) return false; Supply.Add(Pack[i]); Rules.Shuffle(Supply); Pack[i] = Rules.Draw(Supply); }
            // Stores the card Id and ±1 rather than changing the card; Value applies it after the
            // Ace choice.
            if (id == 9) { if (ix.Count != 1 || Pack[ix[0]] == null || Pack[ix[0]].Joker || Restricted(Pack[ix[0]]) || Math.Abs(choice) != 1) return false; MeasureId = Pack[ix[0]].Id; Delta = choice; }
            if (id == 10) { if (ix.Count != 1 || Pack[ix[0]] == null || Pack[ix[0]].Joker) return false; ExtraId = Pack[ix[0]].Id; }
            // Refused once Measure Carefully is set. It lifts restriction for this mission only,
            // because Next clears Passage.
            if (id == 11) { if (MeasureId != string.Empty) return false; Passage = true; }
            Used[id] = true; Message = Rules.Skills[id].Name + " used. Recheck your count and total."; return true;
        }
    }

    public class Session
    {
        /// <summary>
        /// Bank starts at 5 and is spent on skills by Buy; Owned is indexed by skill id like
        /// Journey.Enabled.
        /// </summary>
        public int Bank = 5, CampaignRuns; public Journey Game; public bool[] Owned = new bool[12], DayBuild = new bool[12]; public List<string> Log = new List<string>();
        public Session() { }
        /// <summary>
        /// Pays out only after Over and at most once per journey through Game.Credited. Campaign
        /// adds one to Bank per completed mission, and every mode writes a log line.
        /// </summary>
        public void Credit() { if (Game != null && Game.Over && !Game.Credited) { Game.Credited = true; if (Game.Mode == "Campaign") { Bank += Game.Completed.Count; CampaignRuns++; } Log.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " | " + Game.Mode + (Game.Rough ? " / Rough Roads" : string.Empty) + " | " + Game.Completed.Count + "/12" + (Game.Mode == "Campaign" ? " | +" + Game.Completed.Count + " XP" : string.Empty)); } }
        /// <summary>
        /// Refuses an out-of-range id, an owned skill, or a cost above Bank. Example: with Bank 6,
        /// Read the Road (2) leaves 4.
        /// </summary>
        public bool Buy(int i) { if (i < 0 || i >= 12 || Owned[i] || Bank < Rules.Skills[i].Cost) return false; Bank -= Rules.Skills[i].Cost; Owned[i] = true; return true; }
    }

    public static class Tests
    {
        /// <summary>
        /// Throws with the message on a failed check, so Run stops at the first failure.
        /// </summary>
        static void A(bool b, string m) { if (!b) throw new Exception(m); }
        public static void Run()
        {
            // K♥ with 4♣ gives Difficulty 3 + 1 = 4 and Target 13 + 4 = 17.
            var p = Journey.Practice(); A(p.Difficulty == 4 && p.Target == 17, "practice targets"); A(p.Commit(new List<int> { 0, 1, 2, 3 }), "first commit");
            // After the refill slot 1 holds the Joker, and J♠ with 3♦ needs 11 + 3 = 14, met by 9♦
            // + 5♦.
            A(p.Completed.Count == 1 && p.Pack[1].Joker && p.Target == 14, "practice refill"); A(p.Commit(new List<int> { 4, 5 }) && p.Completed.Count == 2, "second commit");
            foreach (bool rough in new[] { false, true })
            {
                var g = Journey.Start("Mission Day", new bool[12], rough);
                var ids = g.Missions.Concat(g.Road).Concat(g.Supply).Concat(g.Pack).Concat(g.Obstacles).Concat(new[] { g.Mission }).Select(c => c.Id).ToList();
                // 12 missions, 40 resources and two Jokers must each appear exactly once across
                // all piles: 54 distinct Ids.
                A(ids.Count == 54 && ids.Distinct().Count() == 54, "deck conservation");
            }
            // 3♥ is restricted under K♥ and counts 3 once Open Passage is on.
            p = Journey.Practice(); p.Enabled[11] = true; A(p.Ability(11, new List<int>()) && p.Value(p.Pack[3]) == 3, "passage"); A(!p.Ability(11, new List<int>()), "once only");
            // 2♠ measured +1 counts 3.
            p = Journey.Practice(); p.Enabled[9] = true; A(p.Ability(9, new List<int> { 0 }, 1) && p.Value(p.Pack[0]) == 3, "measure");
            // Slot 0 counts twice: 2 + 1 + 1 = 4.
            p = Journey.Practice(); p.Enabled[10] = true; A(p.Ability(10, new List<int> { 0 }) && p.Count(new[] { 0, 1, 2 }) == 4, "extra hands");
            // Repack returns 2♠ under Supply and draws 7♥. Find Another Route then swaps 4♣ for 3♦,
            // so K♥ needs 13 + 3.
            p = Journey.Practice(); p.Enabled[6] = p.Enabled[7] = true; A(p.Ability(6, new List<int> { 0 }) && p.Pack[0].Label == "7♥" && p.Supply.Last().Label == "2♠", "repack");
            A(p.Ability(7, new List<int>(), 0) && p.Target == 16 && p.Road.Last().Label == "4♣", "another route");
            // J♠ with 3♦ has Difficulty 0 + 1 = 1 under Familiar Errands; a club Ace counts 1, or
            // 11 when High.
            p = Journey.Practice(); p.Enabled[4] = p.Enabled[5] = true; p.Commit(new List<int> { 0, 1, 2, 3 }); A(p.Difficulty == 1 && p.Value(new Card(1, 1)) == 1 && p.Value(new Card(1, 1) { High = true }) == 11, "errands and aces");
            // Only skill 3, Pack Wisely, is trained.
            A(Journey.Start("Campaign", Enumerable.Range(0, 12).Select(i => i == 3).ToArray(), false).Pack.Count == 7, "pack wisely");
            // Too few cards are refused; a wrong total spends the four cards, K♥ and 4♣.
            p = Journey.Practice(); A(!p.Commit(new List<int> { 0, 1, 2 }) && p.Commit(new List<int> { 0, 1, 2, 4 }) && p.Completed.Count == 0 && p.Spent.Count == 6, "missed mission");
            var s = new Session(); s.Game = Journey.Practice(); s.Game.Mode = "Campaign"; s.Game.Completed.Add(new Card(0, 11));
            // Crediting twice adds the single completed mission once: 5 + 1 = 6. Buying a cost-2
            // skill then leaves 4, and a repeat purchase is refused.
            s.Game.End(); s.Credit(); s.Credit(); A(s.Bank == 6 && s.CampaignRuns == 1, "credit once"); A(s.Buy(0) && s.Bank == 4 && !s.Buy(0), "purchase");
            A(s.Log.Count == 1 && s.Log[0].EndsWith("| Campaign | 1/12 | +1 XP"), "journey log");
            // Save and LoadSession write and read the Session with this serializer.
            p = Journey.Practice(); p.Commit(new List<int> { 0, 1, 2, 3 }); s = new Session { Game = p }; var xml = new XmlSerializer(typeof(Session)); var saved = new MemoryStream(); xml.Serialize(saved, s); saved.Position = 0; var r = (Session)xml.Deserialize(saved);
            A(r.Bank == s.Bank && r.Game.Pack.Select(c => c.Label).SequenceEqual(p.Pack.Select(c => c.Label)) && r.Game.Completed.Count == 1 && r.Game.Target == 14, "save round trip");
            // Requires a non-empty manifest resource named rules.txt in this assembly.
            using (var rules = typeof(Tests).Assembly.GetManifestResourceStream("rules.txt")) A(rules != null && rules.Length > 0, "rules text embedded");
        }
    }

    public class CardButton : Button
    {
        public Card Card; public bool Chosen; public string Note = string.Empty;
        /// <summary>
        /// OnPaint's layout rectangles assume this fixed 124 by 156 size.
        /// </summary>
        public CardButton() { Size = new Size(124, 156); Margin = new Padding(5); FlatStyle = FlatStyle.Flat; Font = new Font("Segoe UI", 12F); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; g.SmoothingMode = SmoothingMode.AntiAlias; Color face = Color.FromArgb(246, 236, 213), empty = Color.FromArgb(36, 56, 53), red = Color.FromArgb(127, 53, 44), teal = Color.FromArgb(32, 65, 65), gold = Color.FromArgb(234, 181, 70);
            // Empty slots are filled dark; diamonds and hearts use red ink, and other suits and
            // Jokers use teal.
            using (Brush b = new SolidBrush(Card == null ? empty : face)) g.FillRectangle(b, ClientRectangle); Color ink = Card != null && (Card.S == 2 || Card.S == 3) ? red : teal;
            using (Brush b = new SolidBrush(ink)) g.FillRectangle(b, 0, 0, Width, 45);
            using (Font f = new Font("Segoe UI", 23F, FontStyle.Bold)) TextRenderer.DrawText(g, Card == null ? "—" : Card.Label, f, new Rectangle(6, 3, Width - 12, 40), Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (Card != null)
            {
                // Jokers show LOCKED in smaller type instead of a suit symbol.
                using (Font f = new Font("Segoe UI", Card.Joker ? 15F : 29F, FontStyle.Bold)) TextRenderer.DrawText(g, Card.Joker ? "LOCKED" : new[] { "♠", "♣", "♦", "♥" }[Card.S], f, new Rectangle(6, 49, Width - 12, 45), ink, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                using (Font f = new Font("Segoe UI", 10F)) TextRenderer.DrawText(g, Note, f, new Rectangle(7, 96, Width - 14, 54), ink, TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak);
            }
            // Chosen cards get a thick gold border, and others a thin one.
            using (Pen pen = new Pen(Chosen ? gold : Color.FromArgb(132, 120, 83), Chosen ? 5F : 1F)) g.DrawRectangle(pen, 2, 2, Width - 5, Height - 5);
            if (Focused) ControlPaint.DrawFocusRectangle(g, new Rectangle(7, 7, Width - 14, Height - 14));
        }
    }

    public class ScenicPanel : Panel
    {
        /// <summary>
        /// Double buffering and redraw on resize repaint the whole panel without flicker.
        /// </summary>
        public ScenicPanel() { DoubleBuffered = true; ResizeRedraw = true; }
    }
}
