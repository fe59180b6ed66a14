/*
 * Builds the vertical list of update steps shown in a panel, with a status bar below them. Which
 * steps appear depends on the release's flags, the system info and the overrides. The constructor
 * adds the rows in display order, and Add places each one directly under the control added last.
 * It then computes RequiredHeight and appends the hidden status label as the panel's final
 * control. Callers drive each step through its public CheckListItem field, which stays null when
 * that step was not added, and report overall progress through SetStatusText, Completed and Fail.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Oppdatering
{
    internal class CheckList
    {
        /// <summary>
        /// Added after all rows, so it is the panel's last control; MoveStatusLabelBelowItems
        /// relies on that position.
        /// </summary>
        private Label updStatusLabel;
        private Panel container;
        /// <summary>
        /// Each step field stays null unless its condition in the constructor held, so callers must
        /// check for null before starting, completing or failing a step.
        /// </summary>
        public CheckListItem Unpack;
        public CheckListItem Users;
        public CheckListItem StopSCPartner;
        public CheckListItem StopHandymanPartner;
        public CheckListItem StopHTServer;
        public CheckListItem OpenFiles;
        public CheckListItem Backup;
        public CheckListItem Copy;
        public CheckListItem LockManager;
        public CheckListItem MelrefenServer;
        public CheckListItem DatabaseUpgrade;
        public CheckListItem StartSCPartner;
        public CheckListItem StartHandymanPartner;
        public CheckListItem StartHTServer;

        /// <summary>
        /// Pixel height the panel needs to show every row plus the status label; fixed once the
        /// constructor finishes.
        /// </summary>
        private int m_requiredHeight;
        public int RequiredHeight
        {
            get { return m_requiredHeight; }
        }

        /// <summary>
        /// Vertical gap in pixels between consecutive rows, and between the last row and a moved
        /// status label.
        /// </summary>
        private int m_margin = 2;


        public CheckList(Panel panel, MelrefenReleaseItem release, SystemInfo sysinfo, MelrefenVersion InstalledVersion, Overrides overrides)
        {
            container = panel;

            Unpack = new CheckListItem();
            Unpack.Header = "Laster ned og pakker ut";
            Unpack.Text = "Laster ned og pakker ut oppdatert versjon av programvare.";
            Add(Unpack);

            // The three stop rows and the three restart rows near the end use the same condition,
            // so every partner program listed for stopping is also listed for restarting.
            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                // Partnerprogram skal bare stoppes dersom DB skal oppdateres
                if (sysinfo.SCPartner != null)
                {
                    StopSCPartner = new CheckListItem();
                    StopSCPartner.Header = "Stopper SCPartner";
                    StopSCPartner.Text = "SCPartner kan ikke kjøre ved oppdatering av databasen.";
                    Add(StopSCPartner);
                }
            }

            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                // Partnerprogram skal bare stoppes dersom DB skal oppdateres
                if (sysinfo.HandymanPartner != null)
                {
                    StopHandymanPartner = new CheckListItem();
                    StopHandymanPartner.Header = "Stopper HandymanPartner";
                    StopHandymanPartner.Text = "HandymanPartner kan ikke kjøre ved oppdatering av databasen.";
                    Add(StopHandymanPartner);
                }
            }

            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                // Partnerprogram skal bare stoppes dersom DB skal oppdateres
                if (sysinfo.HTServer != null)
                {
                    StopHTServer = new CheckListItem();
                    StopHTServer.Header = "Stopper HTServer";
                    StopHTServer.Text = "HTServer kan ikke kjøre ved oppdatering av databasen.";
                    Add(StopHTServer);
                }
            }

            // Flerbruker gates both this logged-out check and the LockManager row further down.
            if (sysinfo.Flerbruker)
            {
                Users = new CheckListItem();
                Users.Header = "Sjekker om alle brukerne er logget ut";
                Users.Text = "Alle brukere må være logget av ved oppdatering av Melrefen.";
                Add(Users);
            }

            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                Backup = new CheckListItem();
                Backup.Header = "Tar backup av Cordelmappe";
                // When both RDMUpgrade and NeedDBUpgrade are set, the RDM text is the one used.
                if (sysinfo.RDMUpgrade)
                {
                    Backup.Text = "Full backup av Melrefen er anbefalt før oppgradering av RDM.";
                }
                else
                {
                    Backup.Text = "Full backup av Melrefen er anbefalt før databaseoppdatering.";
                }
                Add(Backup);
            }

            OpenFiles = new CheckListItem();
            OpenFiles.Header = "Ser etter åpne filer";
            OpenFiles.Text = "Sjekker at det ikke finnes filer i Cordelmappen som er låst.";
            Add(OpenFiles);

            Copy = new CheckListItem();
            Copy.Header = "Oppdaterer filer";
            Copy.Text = "Oppdaterer programvare med nye versjoner.";
            Add(Copy);

            // Added only when both hold; MelrefenReleases sets NeedLockManagerUpgrade only inside
            // its multi-user branch, for an RDM6 LockManager.
            if (sysinfo.Flerbruker && release.NeedLockManagerUpgrade)
            {
                LockManager = new CheckListItem();
                LockManager.Header = "Oppdaterer LockManager";
                LockManager.Text = "Den nye Cordelversjonen krever en nyere LockManager.";
                Add(LockManager);
            }

            // An RDM upgrade always adds the server row and ignores the UpgradeMelrefenServer
            // override.
            if (sysinfo.RDMUpgrade)
            {
                // For en RDM-oppgradering må vi alltid installere MelrefenServer
                MelrefenServer = new CheckListItem();
                MelrefenServer.Header = "Installerer MelrefenServer";
                MelrefenServer.Text = "MelrefenServer må installeres for å støtte ny RDM-versjon";
                Add(MelrefenServer);
            }
            else
            {
                // Outside an RDM upgrade the row appears when the release demands a server
                // upgrade, or when RDM is 10 or newer and the override is Yes; Auto alone adds
                // nothing. With NeedServerUpgrade true and the override No, the row is still
                // shown, only with the skipping text.
                if (release.NeedServerUpgrade
                    || ((sysinfo.RDMVersion >= 10)
                    && (overrides.UpgradeMelrefenServer == Overrides.Choice.Yes)))
                {
                    MelrefenServer = new CheckListItem();
                    if (overrides.UpgradeMelrefenServer == Overrides.Choice.No)
                    {
                        MelrefenServer.Header = "Oppdaterer MelrefenServer";
                        MelrefenServer.Text = "Vil hoppe over oppdatering av MelrefenServer.";
                    }
                    else
                    {
                        MelrefenServer.Header = "Oppdaterer MelrefenServer";
                        MelrefenServer.Text = "Oppdaterer til nyeste MelrefenServer.";
                    }
                    Add(MelrefenServer);
                }
            }

            // When NeedDBUpgrade and RDMUpgrade are both set, two database rows are added and
            // DatabaseUpgrade ends up referring to the second; the first stays in the panel but is
            // no longer reachable through the field.
            if (release.NeedDBUpgrade)
            {
                DatabaseUpgrade = new CheckListItem();
                DatabaseUpgrade.Header = "Oppdaterer database";
                DatabaseUpgrade.Text = "Den nye Cordelversjonen krever oppdatering av databasen.";
                Add(DatabaseUpgrade);
            }

            if (sysinfo.RDMUpgrade)
            {
                DatabaseUpgrade = new CheckListItem();
                DatabaseUpgrade.Header = "Oppgraderer database";
                DatabaseUpgrade.Text = "Den nye RDM-versjonen krever oppgradering av databasen.";
                Add(DatabaseUpgrade);
            }

            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                // Partnerprogram skal bare startes igjen dersom DB skal oppdateres
                if (sysinfo.SCPartner != null)
                {
                    StartSCPartner = new CheckListItem();
                    StartSCPartner.Header = "Oppdaterer og starter SCPartner";
                    StartSCPartner.Text = "Starter opp igjen SCPartner etter oppdateringen.";
                    Add(StartSCPartner);
                }
            }

            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                // Partnerprogram skal bare startes igjen dersom DB skal oppdateres
                if (sysinfo.HandymanPartner != null)
                {
                    StartHandymanPartner = new CheckListItem();
                    StartHandymanPartner.Header = "Oppdaterer og starter HMPartner";
                    StartHandymanPartner.Text = "Starter opp igjen HandymanPartner etter oppdateringen.";
                    Add(StartHandymanPartner);
                }
            }

            if (release.NeedDBUpgrade || sysinfo.RDMUpgrade)
            {
                // Partnerprogram skal bare startes igjen dersom DB skal oppdateres
                if (sysinfo.HTServer != null)
                {
                    StartHTServer = new CheckListItem();
                    StartHTServer.Header = "Oppdaterer og starter HTServer";
                    StartHTServer.Text = "Starter opp igjen HTServer etter oppdateringen.";
                    Add(StartHTServer);
                }
            }

            // Counts every control in the panel at this point, before the status label exists.
            // Example: five rows give 10 + (18 + 2) * 5 = 110, and the status label below adds 33,
            // for 143.
            m_requiredHeight = 10; // Top margin
            m_requiredHeight += (CheckListItem.Height + m_margin) * container.Controls.Count;

            updStatusLabel = new Label();
            updStatusLabel.Size = new Size(530, 32);
            // Pinned to the panel's bottom edge with a one-pixel gap until
            // MoveStatusLabelBelowItems moves it up under the rows. The 530-pixel width matches a
            // row, whose two labels span 209 + 321 pixels.
            updStatusLabel.Location = new Point(12, container.Bottom - updStatusLabel.Size.Height - 1);
            updStatusLabel.BackColor = SystemColors.ControlLightLight;
            updStatusLabel.BorderStyle = BorderStyle.FixedSingle;
            updStatusLabel.ImageAlign = ContentAlignment.MiddleRight;
            updStatusLabel.TextAlign = ContentAlignment.MiddleCenter;
            // Stays hidden until SetStatusText receives non-empty text.
            updStatusLabel.Visible = false;
            container.Controls.Add(updStatusLabel);

            m_requiredHeight += updStatusLabel.Height + 1;
        }

        /// <summary>
        /// Positions a row 12 pixels from the left. It goes 10 pixels from the top when the panel
        /// is empty, and otherwise 2 pixels under the bottom of the last control. Example: the
        /// first row at y 10 with height 18 ends at 28, so the next row goes to 30.
        /// </summary>
        private void Add(CheckListItem item)
        {
            int x = 12;
            int y = 10; // Margin from top

            if (container.Controls.Count != 0)
            {
                int last = container.Controls.Count - 1;

                // Add item below the last
                y = container.Controls[last].Bottom + m_margin;
            }

            item.Location = new Point(x, y);
            container.Controls.Add(item);
        }

        /// <summary>
        /// From another thread this re-enters itself on the UI thread through Invoke. It then
        /// resets the label to its neutral colour with no image before setting the text, which
        /// clears any green or red left by an earlier Completed or Fail. Empty text hides the
        /// label.
        /// </summary>
        public void SetStatusText(string text)
        {
            if (updStatusLabel.InvokeRequired)
            {
                updStatusLabel.Invoke(new Action<string>(SetStatusText), text);
                return;
            }
            if (updStatusLabel.BackColor != SystemColors.ControlLightLight)
            {
                updStatusLabel.BackColor = SystemColors.ControlLightLight;
            }
            updStatusLabel.Image = null;
            updStatusLabel.Text = text;
            updStatusLabel.Visible = text != string.Empty;
        }

        /// <summary>
        /// SetStatusText runs first because it resets the colour, so the green must be applied
        /// afterwards. Empty text keeps the current message and visibility and only recolours.
        /// </summary>
        public void Completed(string text)
        {
            if (text != string.Empty) SetStatusText(text);
            updStatusLabel.BackColor = Color.FromArgb(202, 236, 199); // Greenish
        }

        /// <summary>
        /// Same order as Completed, ending in the red colour.
        /// </summary>
        public void Fail(string text)
        {
            if (text != string.Empty) SetStatusText(text);
            updStatusLabel.BackColor = Color.FromArgb(223, 192, 192); // Reddish
        }

        /// <summary>
        /// Needs the status label to be the last control with at least one control before it. The
        /// label is placed 2 pixels below that preceding control.
        /// </summary>
        public void MoveStatusLabelBelowItems()
        {
            int last = container.Controls.Count - 2; // -2 to ignore last item ("updStatusLabel")
            updStatusLabel.Location = new Point(12, container.Controls[last].Bottom + m_margin);
        }
    }
}
