/*
 * Runs the windowed front end of a card game: one form holds a Session, shows its current Journey,
 * and turns clicks into calls on Journey, Session and Rules. Most handlers change the session or
 * journey and then call Render. Render rebuilds the pack, action and ability controls from
 * scratch, refits label and panel widths, and saves the session to an XML file. The set of
 * selected pack indices is the only view state kept between renders, and each render prunes it
 * against the pack. Dialogs for choosing a mode, buying or picking abilities, and reading text are
 * built when needed and disposed when closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SentForth
{
    /// <summary>
    /// Main form: one scrolling column of banner, navigation, status labels and button rows, all
    /// redrawn from the session by Render.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// Whole persistent state (bank, owned abilities, day build, log, current game). It is
        /// replaced on load or reset and serialized by every Save.
        /// </summary>
        Session session;
        /// <summary>
        /// Indices into the current Pack, not card ids. Render drops stale entries, and handlers
        /// clear the set whenever the pack is consumed or replaced.
        /// </summary>
        HashSet<int> selected = new HashSet<int>();
        TableLayoutPanel layout;
        FlowLayoutPanel pack, actions, abilities, nav;
        Label state, mission, requirements, preview, message, scouts, saveStatus;
        Image art, background;
        Stream artStream, backgroundStream;
        /// <summary>
        /// building is set while Render rebuilds controls, so a nested Render returns at once.
        /// unreadable records that loading threw. backedUp tells Save whether the .bak slot must be
        /// left alone.
        /// </summary>
        bool building, unreadable, backedUp;
        /// <summary>
        /// The save file lives in a fixed subfolder of the user's local application data. Save
        /// writes a sibling .tmp file and, when it replaces, a .bak file.
        /// </summary>
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Veltarel", "SentForth", "session.xml");

        Color cream = Color.FromArgb(243, 232, 207);
        Color gold = Color.FromArgb(223, 187, 112);

        public MainWindow()
        {
            Text = "Sent Forth: A Journey of Faithful Service | Jordan Ellery | v0.1.2 Alpha";
            DoubleBuffered = true;
            Size = new Size(1200, 920);
            MinimumSize = new Size(800, 620);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(21, 40, 38);
            Font = new Font("Segoe UI", 11f);
            AutoScaleMode = AutoScaleMode.Dpi;
            // The resource streams stay open because a GDI+ image read from a stream needs that
            // stream for its whole lifetime. Both images and both streams are disposed in
            // FormClosing.
            artStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("cover.png");
            if (artStream != null) art = Image.FromStream(artStream);
            backgroundStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("background.jpg");
            if (backgroundStream != null) background = Image.FromStream(backgroundStream);
            using (var iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SentForth.ico"))
            {
                // The icon is cloned, so the form keeps its own copy after the source icon and its
                // stream are disposed.
                if (iconStream != null) using (var iconSource = new Icon(iconStream)) Icon = (Icon)iconSource.Clone();
            }

            // A missing, rejected or unreadable save gives a fresh Session. Credit then runs once
            // on whatever state was loaded.
            session = LoadSession() ?? new Session();
            session.Credit();

            // The page scrolls, and the top-docked, auto-sized layout inside it grows with its
            // rows. That is how content taller than the window becomes reachable.
            var page = new ScenicPanel { BackgroundImage = background, BackgroundImageLayout = ImageLayout.Stretch, Dock = DockStyle.Fill, AutoScroll = true, Padding = new Padding(28) };
            this.Controls.Add(page);
            layout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 1, BackColor = Color.FromArgb(27, 43, 37) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            page.Controls.Add(layout);
            var banner = new Panel { Height = 170, Dock = DockStyle.Top, BackColor = Color.FromArgb(29, 53, 48), Margin = new Padding(0, 0, 0, 12) };
            banner.Paint += (o, e) => {
                var g = e.Graphics;
                if (background != null)
                {
                    // The background is scaled to the banner's width and shifted up by 22% of its
                    // scaled height. For a 2000×1000 image in a 1000-wide banner, scale is 0.5,
                    // the drawn height is 500 and the top sits at y = −110.
                    float scale = (float)banner.Width / background.Width;
                    g.DrawImage(background, new Rectangle(0, -(int)(background.Height * scale * .22f), banner.Width, (int)(background.Height * scale)));
                }
                // A translucent dark overlay (alpha 165 of 255) keeps the text readable over the
                // image.
                using (Brush overlay = new SolidBrush(Color.FromArgb(165, 12, 28, 25))) g.FillRectangle(overlay, banner.ClientRectangle);
                if (art != null) g.DrawImage(art, new Rectangle(14, 14, 105, 142));
                // The border is drawn one pixel in, with width and height reduced by 3, so the pen
                // stays inside the client area.
                using (Pen p = new Pen(gold, 1f)) g.DrawRectangle(p, 1, 1, banner.Width - 3, banner.Height - 3);
                using (Brush b = new SolidBrush(gold)) using (Font title = new Font("Georgia", 27f, FontStyle.Bold)) g.DrawString("SENT FORTH", title, b, 140, 27);
                using (Font subtitle = new Font("Segoe UI", 13f)) g.DrawString("A Journey of Faithful Service", subtitle, Brushes.White, 143, 80);
                using (Font credit = new Font("Segoe UI", 10f)) g.DrawString("Created by Jordan Ellery  |  Veltarel.example", credit, Brushes.Wheat, 143, 122);
            };
            Add(banner);

            // Navigation buttons are created once and stay enabled. Each guards its own
            // preconditions, such as the prompts in ReplaceOK and Training.
            nav = Flow();
            nav.Controls.Add(Btn("New Journey", ChooseJourney, true));
            nav.Controls.Add(Btn("Campaign Training", () => Training(false), true));
            nav.Controls.Add(Btn("Guided Practice", () => Start("Practice", false), true));
            nav.Controls.Add(Btn("How to Play", Help, true));
            nav.Controls.Add(Btn("Journey Log", () => ShowText("Journey Log", session.Log.Count == 0 ? "No journeys recorded yet." : string.Join(Environment.NewLine, session.Log)), true));
            nav.Controls.Add(Btn("Reset Campaign", ResetCampaign, true));
            Add(nav);
            // The rows are added top to bottom in display order and start empty. Render fills
            // their text on every pass.
            state = Label(string.Empty, 12, true); Add(state);
            mission = Label(string.Empty, 19, true); Add(mission);
            requirements = Label(string.Empty, 12, true); Add(requirements);
            scouts = Label(string.Empty, 10, false); Add(scouts);
            pack = Flow(); Add(pack);
            preview = Label(string.Empty, 13, true); Add(preview);
            actions = Flow(); Add(actions);
            abilities = Flow(); Add(abilities);
            message = Label(string.Empty, 11, false); Add(message);
            saveStatus = Label(string.Empty, 9, false); Add(saveStatus);
            // Fit runs on resize and again on Shown, once the final client size is known. Render
            // also runs on Shown.
            Resize += (a,b) => Fit();
            Shown += (a,b) => { Fit(); Render(); };
            // Closing saves first, then releases the images and the streams that must outlive
            // them.
            FormClosing += (a,b) => { Save(); if (art != null) art.Dispose(); if (artStream != null) artStream.Dispose(); if (background != null) background.Dispose(); if (backgroundStream != null) backgroundStream.Dispose(); };
            Render();
        }

        /// <summary>
        /// Each control gets a new auto-sized row in the single-column layout, so rows appear in
        /// call order.
        /// </summary>
        void Add(Control c) { layout.RowCount++; layout.RowStyles.Add(new RowStyle(SizeType.AutoSize)); layout.Controls.Add(c, 0, layout.RowCount - 1); }
        /// <summary>
        /// A MaximumSize height of 0 leaves height free, so text wraps at the width cap. Fit later
        /// replaces the fixed 1100 cap. Bold labels are gold and regular ones cream.
        /// </summary>
        Label Label(string t, int size, bool bold) { return new Label { BackColor = Color.FromArgb(27, 43, 37), Text = t, AutoSize = true, MaximumSize = new Size(1100,0), Dock = DockStyle.Top, ForeColor = bold ? gold : cream, Font = new Font("Segoe UI", size, bold ? FontStyle.Bold : FontStyle.Regular), Padding = new Padding(7), Margin = new Padding(0,3,0,3) }; }
        FlowLayoutPanel Flow() { return new FlowLayoutPanel { BackColor = Color.FromArgb(27, 43, 37), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = true, Dock = DockStyle.Top, Margin = new Padding(0,5,0,5) }; }
        /// <summary>
        /// The enabled argument is how Render greys out actions whose rules are unmet. Each button
        /// runs its action on every click.
        /// </summary>
        Button Btn(string text, Action action, bool enabled = true) { var b = new Button { Text = text, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(12,7,12,7), Margin = new Padding(5), BackColor = Color.FromArgb(70, 65, 43), ForeColor = cream, FlatStyle = FlatStyle.Flat, Enabled = enabled }; b.FlatAppearance.BorderColor = gold; b.Click += (o, e) => action(); return b; }
        /// <summary>
        /// Width caps follow the window and never drop below 600. For a client width of 1000,
        /// labels get 925 and flow panels 935. At 620 both are held at 600.
        /// </summary>
        void Fit() { if (layout == null) return; foreach (Control c in layout.Controls) { if (c is Label) c.MaximumSize = new Size(Math.Max(600, ClientSize.Width - 75), 0); if (c is FlowLayoutPanel) c.MaximumSize = new Size(Math.Max(600, ClientSize.Width - 65), 0); } layout.PerformLayout(); }

        /// <summary>
        /// A file that parses but has wrong array lengths or a negative bank is rejected silently,
        /// without setting unreadable. Because backedUp starts false, the first Save still moves it
        /// to .bak.
        /// </summary>
        Session LoadSession() { try { if (File.Exists(path)) using (var s = File.OpenRead(path)) { var loaded = (Session)new XmlSerializer(typeof(Session)).Deserialize(s); if (loaded.Owned.Length == 12 && loaded.DayBuild.Length == 12 && loaded.Bank >= 0) return loaded; } } catch (Exception e) { unreadable = true; MessageBox.Show("Your save could not be opened. It will be kept as a backup when the next save is written.\n" + e.Message, "Save recovery"); } return null; }
        /// <summary>
        /// The session is written to a temporary file first, then swapped in. File.Replace keeps
        /// the previous file as .bak, which is how an unreadable save survives as a backup. Move is
        /// used on the first save because Replace needs an existing target. Failures go to the
        /// status label instead of throwing. Once an unreadable save is the .bak, later saves
        /// replace without a backup so that it is not overwritten.
        /// </summary>
        void Save() { try { Directory.CreateDirectory(Path.GetDirectoryName(path)); var tmp = path + ".tmp"; using (var s = File.Create(tmp)) new XmlSerializer(typeof(Session)).Serialize(s, session); if (File.Exists(path)) File.Replace(tmp, path, backedUp ? null : path + ".bak"); else File.Move(tmp, path); backedUp = unreadable; if (saveStatus != null) saveStatus.Text = "Progress saved on this PC.  |  Scroll down if controls extend below the window."; } catch (Exception e) { if (saveStatus != null) saveStatus.Text = "Save unavailable: " + e.Message; } }

        /// <summary>
        /// Rebuilds the whole view from session.Game. It has three states: no game, an ended game,
        /// and a game in play.
        /// </summary>
        void Render()
        {
            // Also returns before the labels exist.
            if (building || state == null) return;
            building = true;
            var g = session.Game;
            // Removes selections that no longer point at a usable card: no game, index out of
            // range, empty slot or setback card.
            selected.RemoveWhere(i=>g==null||i<0||i>=g.Pack.Count||g.Pack[i]==null||g.Pack[i].Joker);
            // The mode suffix and completion count appear only when a game exists. 12 is the total
            // number of missions in a journey.
            state.Text = "CAMPAIGN EXPERIENCE: " + session.Bank + "   |   Campaign journeys: " + session.CampaignRuns + (g == null ? string.Empty : "   |   " + g.Mode + (g.Rough ? " / Rough Roads" : string.Empty) + "   |   Completed: " + g.Completed.Count + " / 12");
            mission.Text = g == null ? "Your first journey awaits" : (g.Over ? "JOURNEY ENDED — " + g.Completed.Count + " OF 12 COMPLETED" : g.Mission.Label + "  " + Rules.Title(g.Mission));
            // Mission.S indexes the suit symbols in the order ♠ ♣ ♦ ♥. Open Passage lifts the
            // restriction.
            requirements.Text = g == null ? "Buy training with your starting 5 Experience, or choose Guided Practice." : (g.Over ? (g.Completed.Count == 12 ? "The full circuit is complete. Well done!" : "Rest, prepare, and begin again.") : Rules.Scene(g.Mission) + "\nDIFFICULTY: " + g.Difficulty + " cards minimum     TARGET: exactly " + g.Target + "\nComplications: " + string.Join(" + ", g.Obstacles.Select(c => c.Label)) + "     Restricted suit: " + (g.Passage ? "none (Open Passage)" : new[] { "♠", "♣", "♦", "♥" }[g.Mission.S]));
            scouts.Text = string.Empty;
            // Enabled slots 0–2 reveal the top card of the Mission, Complication and Supply decks,
            // in that order. An empty deck shows "empty".
            if (g != null) { scouts.Text = "Supply: " + g.Supply.Count + "   |   Missions remaining: " + g.Missions.Count + "   |   Complications remaining: " + g.Road.Count; var decks = new[] { g.Missions, g.Road, g.Supply }; var deckNames = new[] { "Mission", "Complication", "Supply" }; for (int i = 0; i < 3; i++) if (g.Enabled[i]) scouts.Text += "   |   Next " + deckNames[i] + ": " + (decks[i].Count > 0 ? decks[i][0].Label : "empty"); }

            // The old buttons are disposed, not only removed, because every render creates a full
            // new set.
            Clear(pack); Clear(actions); Clear(abilities);
            if (g != null)
            {
                for (int i = 0; i < g.Pack.Count; i++)
                {
                    int ix = i; Card c = g.Pack[i];
                    // A slot can be clicked only while the game runs and the slot holds a
                    // non-setback card. The note shows the card's current contribution and any
                    // restricted, doubled or measured marker.
                    var cb = new CardButton { Card = c, Chosen = selected.Contains(i), Enabled = !g.Over && c != null && !c.Joker, Note = c == null ? "Empty" : (c.Joker ? "Setback blocks this slot" : "Contributes " + g.Value(c) + (g.Restricted(c) ? "\nRestricted suit" : string.Empty) + (c.Id == g.ExtraId ? "\nCounts as 2" : string.Empty) + (c.Id == g.MeasureId ? "\nMeasured " + (g.Delta > 0 ? "+1" : "-1") : string.Empty)), AccessibleName = "Pack slot " + (i+1) + ": " + (c==null?"empty":c.Label) };
                    // ix is copied per iteration so each handler toggles its own slot. The toggle
                    // re-renders straight away.
                    cb.Click += (o, e) => { if (selected.Contains(ix)) selected.Remove(ix); else selected.Add(ix); Render(); };
                    pack.Controls.Add(cb);
                }
            }
            if (g == null) { preview.Text = "Choose Campaign for lasting training, or Mission Day for a standalone game."; actions.Controls.Add(Btn("Start Campaign", () => Start("Campaign", false), true)); actions.Controls.Add(Btn("Practice the Two-Mission Example", () => Start("Practice", false), true)); }
            else if (g.Over) { session.Credit(); preview.Text = g.Mode == "Campaign" ? "Earned " + g.Completed.Count + " Experience. Bank: " + session.Bank + ". Spend it on Campaign Training before your next journey." : "Standalone and practice games do not change campaign Experience."; actions.Controls.Add(Btn("New Journey", ChooseJourney, true)); actions.Controls.Add(Btn("Campaign Training", () => Training(false), true)); }
            else { var sel = selected.OrderBy(x => x).ToList(); int count = g.Count(sel), total = g.Total(sel); preview.Text = "SELECTED: " + count + " / " + g.Difficulty + " cards     CONTRIBUTION: " + total + " / " + g.Target + (count >= g.Difficulty && total == g.Target ? "  ✓ READY TO COMPLETE" : string.Empty); actions.Controls.Add(Btn("Commit Selected Cards", Commit, count >= g.Difficulty)); actions.Controls.Add(Btn("Clear Selection", () => { selected.Clear(); Render(); }, true)); actions.Controls.Add(Btn("End Journey", End, true));
                    // The Ace toggle appears only with slot 4 enabled and exactly one Ace
                    // selected. It is refused once that Ace is the measured card, so the measured
                    // value cannot change.
                    if (g.Enabled[4] && sel.Count == 1 && g.Pack[sel[0]].V == 1) { int ix = sel[0]; actions.Controls.Add(Btn("Ace: use " + (g.Pack[ix].High ? "1" : "11"), () => { if (g.MeasureId == g.Pack[ix].Id) { MessageBox.Show("Choose Ace values before using Measure Carefully. This Ace's value is now fixed for this attempt."); return; } g.Pack[ix].High = !g.Pack[ix].High; Save(); Render(); }, true)); }
                    // Slots 6–11 are the active abilities and 0–5 the passive ones, matching the
                    // labels in Training. Ready decides whether each button can be clicked.
                    for (int i = 6; i < 12; i++) if (g.Enabled[i]) { int id = i; abilities.Controls.Add(Btn(Rules.Skills[i].Name + (g.Used[i] ? " (spent)" : string.Empty), () => UseAbility(id), g.Ready(i))); }
                    if (!g.CanAttempt) preview.Text += "\nNot enough usable cards. Try an available preparation ability, or End Journey."; }
            message.Text = g == null ? "A real-card adventure, now with automatic counting. Nothing in the game measures salvation or God's favor." : g.Message;
            // Every render ends with a save, so any change that reaches the screen is also written
            // to disk.
            building = false; Fit(); Save();
        }
        /// <summary>
        /// Removes from the front until none remain, disposing each child as it goes.
        /// </summary>
        void Clear(Control p) { while (p.Controls.Count > 0) { Control c = p.Controls[0]; p.Controls.RemoveAt(0); c.Dispose(); } }

        /// <summary>
        /// Returns true when there is nothing in progress to lose. Otherwise, after a Yes, it ends
        /// the journey and credits it before a new one replaces it.
        /// </summary>
        bool ReplaceOK() { Journey g = session.Game; if (g == null || g.Over) return true; if (MessageBox.Show(this, "End the current journey and start another? Completed campaign missions will earn their Experience.", "Change journey", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return false; g.End(); session.Credit(); return true; }

        /// <summary>
        /// The running journey is ended before the Mission Day picker opens, so cancelling the
        /// picker leaves no journey in progress. Campaign builds from owned abilities, Mission Day
        /// from DayBuild, and Practice ignores both and the rough flag.
        /// </summary>
        void Start(string mode, bool rough) { if (!ReplaceOK()) return; if (mode == "Mission Day" && !Training(true)) return; session.Game = mode == "Practice" ? Journey.Practice() : Journey.Start(mode, mode == "Campaign" ? session.Owned : session.DayBuild, rough); selected.Clear(); Render(); }

        /// <summary>
        /// The Rough Roads checkbox is read when a mode button is clicked, not when the dialog
        /// closes.
        /// </summary>
        void ChooseJourney()
        {
            using (var f = Dialog("Choose your next journey", 520, 370))
            {
                var p = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(15), WrapContents = false };
                f.Controls.Add(p);
                var rough = new CheckBox { Text = "Rough Roads: every King has two complications", AutoSize = true, ForeColor = cream };
                p.Controls.Add(Label("Choose your mode", 15, true));
                p.Controls.Add(rough);
                // The chooser closes before Start, so Start's own prompts and dialogs open over
                // the main window.
                p.Controls.Add(Btn("Campaign — use your purchased training", () => { f.Close(); Start("Campaign", rough.Checked); }, true));
                p.Controls.Add(Btn("Mission Day — choose a 10-point ability set", () => { f.Close(); Start("Mission Day", rough.Checked); }, true));
                p.Controls.Add(Btn("Guided Practice — no Experience earned", () => { f.Close(); Start("Practice", false); }, true));
                f.ShowDialog(this);
            }
        }
        /// <summary>
        /// Dialogs share the main form's colours and font and can't be minimized or maximized.
        /// </summary>
        Form Dialog(string title, int w, int h) { return new Form { Text = title, Size = new Size(w, h), StartPosition = FormStartPosition.CenterParent, BackColor = BackColor, ForeColor = cream, Font = Font, MinimizeBox = false, MaximizeBox = false }; }

        /// <summary>
        /// In campaign mode it buys abilities with banked Experience. In day mode it edits a
        /// 10-point ability set and returns whether that set was accepted.
        /// </summary>
        bool Training(bool day)
        {
            // Buying is blocked while a journey is in progress. Day mode is exempt because Start
            // has already ended any running journey.
            if (!day && session.Game != null && !session.Game.Over) { MessageBox.Show(this, "Training is purchased between journeys. Finish or end the current journey first.", "Campaign Training"); return false; }
            // Day-mode edits go to a copy and reach session.DayBuild only through "Use This Set".
            // Cancel or closing the window discards them.
            bool accepted = false; var chosen = (bool[])session.DayBuild.Clone();
            using (var f = Dialog(day ? "Mission Day Preparation" : "Campaign Training", 850, 690))
            {
                var p = new TableLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(18), ColumnCount = 1, RowCount = 5 };
                p.RowStyles.Add(new RowStyle(SizeType.Absolute, 50)); p.RowStyles.Add(new RowStyle(SizeType.Percent, 100)); p.RowStyles.Add(new RowStyle(SizeType.Absolute, 135)); p.RowStyles.Add(new RowStyle(SizeType.Absolute, 60)); p.RowStyles.Add(new RowStyle(SizeType.Absolute, 50));
                f.Controls.Add(p);
                var bank = Label(string.Empty, 12, true); p.Controls.Add(bank, 0, 0);
                var list = new ListBox { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 12f), IntegralHeight = false }; p.Controls.Add(list, 0, 1);
                var detail = new Label { Dock = DockStyle.Fill, ForeColor = cream, Padding = new Padding(5), AutoSize = false }; p.Controls.Add(detail, 0, 2);
                var buttons = Flow(); p.Controls.Add(buttons, 0, 3);
                // Rebuilds the list and budget text after each change while keeping the
                // highlighted row. A missing selection (−1) falls back to the first row.
                Action refresh = () => { int selectedIndex = list.SelectedIndex; list.Items.Clear(); for (int i = 0; i < 12; i++) list.Items.Add(((day ? chosen[i] : session.Owned[i]) ? "✓ " : "   ") + (i + 1).ToString("00") + "  " + Rules.Skills[i].Name + "  —  " + Rules.Skills[i].Cost + " points  /  " + (i < 6 ? "passive" : "active")); bank.Text = day ? "Preparation budget: " + Enumerable.Range(0, 12).Where(i => chosen[i]).Sum(i => Rules.Skills[i].Cost) + " / 10" : "Unspent Experience: " + session.Bank; list.SelectedIndex = Math.Max(0, selectedIndex); };
                list.SelectedIndexChanged += (a, b) => { if (list.SelectedIndex >= 0) detail.Text = Rules.Skills[list.SelectedIndex].Text; };
                // In day mode, adding is checked against the budget but removing always works.
                // With 8 points chosen, a 3-point ability makes 11 > 10 and is refused. In
                // campaign mode Buy reports refusal by returning false.
                buttons.Controls.Add(Btn(day ? "Select / Remove" : "Buy Selected Training", () => { int i = list.SelectedIndex; if (i < 0) return; if (day) { int spent = Enumerable.Range(0, 12).Where(j => chosen[j]).Sum(j => Rules.Skills[j].Cost); if (!chosen[i] && spent + Rules.Skills[i].Cost > 10) { MessageBox.Show(f, "That would exceed the 10-point budget."); return; } chosen[i] = !chosen[i]; } else if (!session.Buy(i)) { MessageBox.Show(f, "Already owned, or not enough Experience."); return; } Save(); refresh(); }));
                // In campaign mode "Done" also sets accepted, but only day mode's caller uses the
                // result.
                buttons.Controls.Add(Btn(day ? "Use This Set" : "Done", () => { if (day) session.DayBuild = chosen; accepted = true; f.Close(); }));
                if (day) buttons.Controls.Add(Btn("Cancel", () => f.Close()));
                p.Controls.Add(new Label { Text = day ? "You may leave points unspent. No duplicate abilities." : "Suggested start: Know Your Supplies (2) + Measure Carefully (3).", Dock = DockStyle.Fill, ForeColor = gold }, 0, 4);
                refresh(); f.ShowDialog(this);
            }
            // Renders after the dialog so purchases show in the banked Experience line.
            Render(); return accepted;
        }

        /// <summary>
        /// Resets owned abilities, bank (to 5) and run count, and drops the current game without
        /// calling Credit. Earlier log lines stay, and a reset entry is appended.
        /// </summary>
        void ResetCampaign() { if (MessageBox.Show(this, "Reset campaign training and Experience to a fresh start? This also closes the current journey. The journey log is retained.", "Reset Campaign", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return; session.Owned = new bool[12]; session.Bank = 5; session.CampaignRuns = 0; session.Game = null; selected.Clear(); session.Log.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " | Campaign reset"); Render(); }

        /// <summary>
        /// An inexact total needs explicit confirmation, because the cards are spent anyway.
        /// Selection, credit and redraw happen only when Journey.Commit reports success.
        /// </summary>
        void Commit() { Journey g = session.Game; List<int> sel = selected.OrderBy(i => i).ToList(); if (g.Total(sel) != g.Target && MessageBox.Show(this, "This total does not exactly match the target. The mission will be missed and the selected cards spent. Continue?", "Confirm missed mission", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) return; if (g.Commit(sel)) { selected.Clear(); session.Credit(); Render(); } }
        /// <summary>
        /// Ends through Journey.End and then credits, so campaign missions already completed still
        /// pay out.
        /// </summary>
        void End() { if (MessageBox.Show(this, "End this journey now? Completed campaign missions still earn Experience.", "End journey", MessageBoxButtons.YesNo) != DialogResult.Yes) return; session.Game.End(); session.Credit(); selected.Clear(); Render(); }

        /// <summary>
        /// Collects the extra input some abilities need, asks for confirmation, then passes the
        /// ordered selection and sign to Journey.Ability. Selection is cleared only on success.
        /// </summary>
        void UseAbility(int id)
        {
            Journey g = session.Game; List<int> sel = selected.OrderBy(i => i).ToList(); int sign = 0;
            // For ability 7, sign holds a complication index: 0 for the first, 1 for the second.
            // The prompt appears only when there are two complications.
            if (id == 7 && g.Obstacles.Count == 2) { var choice = MessageBox.Show(this, "Replace the first complication (" + g.Obstacles[0].Label + ")?\nYes = first; No = second (" + g.Obstacles[1].Label + "); Cancel = neither.", "Find Another Route", MessageBoxButtons.YesNoCancel); if (choice == DialogResult.Cancel) return; sign = choice == DialogResult.Yes ? 0 : 1; }
            // For ability 9, sign is the adjustment, +1 or −1. It needs exactly one selected card
            // outside the restricted suit.
            if (id == 9) { if (sel.Count != 1 || g.Restricted(g.Pack[sel[0]])) { MessageBox.Show(this, "Select exactly one non-restricted Resource first."); return; } var choice = MessageBox.Show(this, "Increase this Resource by 1?\nYes = +1; No = -1; Cancel = do nothing.", "Measure Carefully", MessageBoxButtons.YesNoCancel); if (choice == DialogResult.Cancel) return; sign = choice == DialogResult.Yes ? 1 : -1; }
            if (id == 6 && sel.Count == 0) { MessageBox.Show(this, "Select the cards you want to return to Supply, then choose Repack."); return; }
            if (id == 10 && sel.Count != 1) { MessageBox.Show(this, "Select exactly one Resource to count as two cards."); return; }
            if (MessageBox.Show(this, Rules.Skills[id].Text + "\n\nSpend this once-per-journey ability now?", Rules.Skills[id].Name, MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            // When ability 11 fails after a card has been measured, the message names that order
            // rule instead of the generic one.
            if (!g.Ability(id, sel, sign)) { MessageBox.Show(this, id == 11 && g.MeasureId != string.Empty ? "Use Open Passage before Measure Carefully." : "This ability cannot be used with the current selection or Pack."); return; }
            selected.Clear(); Render();
        }
        /// <summary>
        /// Shows the rules text embedded as a resource, in the shared read-only viewer.
        /// </summary>
        void Help() { using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("rules.txt")) using (var reader = new StreamReader(s)) ShowText("Sent Forth — Rules and Training", reader.ReadToEnd()); }
        /// <summary>
        /// A read-only, vertically scrolling text box fills a modal dialog that is disposed when
        /// closed.
        /// </summary>
        void ShowText(string title, string text)
        {
            using (var f = Dialog(title, 850, 720))
            {
                var box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Font = new Font("Segoe UI", 11f), Text = text, BackColor = Color.FromArgb(250, 244, 228), ForeColor = Color.FromArgb(30, 49, 43) };
                f.Controls.Add(box); f.ShowDialog(this);
            }
        }
    }
}
