/*
 * Runs a tray-icon battery gauge: it finds a CP2112 USB-to-SMBus adapter, reads a battery device
 * over SMBus, and shows the results in the tray icon, its tooltip and a popup panel. Three
 * System.Timers timers drive the hardware: a 3 s poll waits for the adapter, a sequence timer
 * starts a read cycle every 5 s, and a 200 ms timer steps a four-state machine that requests and
 * reads voltage, current and charge in turn, checking each reply's CRC-8. Readings land in shared
 * fields that a 500 ms DispatcherTimer copies into labels, while SetNotifyIcon picks the icon from
 * the link state, charge level and current. The popup fades in when the pointer moves over the
 * tray icon and fades out when it leaves, unless pinned. F12 opens a slider window whose values
 * replace the readings for testing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Forms;
using SLAB_HID_TO_SMBUS;
using System.Timers;

namespace WpfXamlPopup
{
    public partial class MainNotifyWindow : Window
    {
        ExtendedWindowsControls.ExtendedNotifyIcon extendedNotifyIcon;
        private Storyboard gridFadeInStoryBoard;
        private Storyboard gridFadeOutStoryBoard;

        //Variables d'état du BMS.
        private byte Adresse = 0x16; /* 7-bit slave addr. of the I2C device we'll be talking with */
        /// <summary>
        /// Link state read by SetNotifyIcon: 0 means no adapter is open, 1 means the adapter is
        /// open but no battery reply has arrived yet, and 2 means a read returned data.
        /// </summary>
        private uint Connected;
        /// <summary>
        /// Counts failed or empty replies at step 1 and is cleared only when it reaches 3, so
        /// failures add up across cycles rather than only consecutive ones.
        /// </summary>
        private uint Cpt_Erreur;
        /// <summary>
        /// Readings in raw units, shown divided by 1000; each changes only when its reply passes
        /// the checksum, or when the test sliders overwrite it.
        /// </summary>
        private ushort BMS_Voltage;
        private short BMS_Current;
        /// <summary>
        /// Charge percentage that selects the tray icon level and triggers the low-battery message
        /// below 10.
        /// </summary>
        public ushort BMS_RSOC;
        public ushort BMS_SOC;
        /// <summary>
        /// Recomputed in SetNotifyIcon from the current; the warning test there reads the value
        /// left by the previous call.
        /// </summary>
        public Boolean State_Charge;

        /// <summary>
        /// Step of the read cycle, 0 to 3, post-incremented on every read tick and reset to 0 when
        /// a cycle ends or aborts.
        /// </summary>
        private uint MachineEtat_BMS;
        private System.Timers.Timer Timer_CP2112_READ_1;
        private System.Timers.Timer Timer_CP2112_SEQUENCE_1;
        private System.Timers.Timer Timer_CP2112_WAIT_CONNECT_1;
        /// <summary>
        /// Checksum input: [0] address and [1] register are set when a request is sent and must
        /// survive until the next tick, when the reply fills [2] to [4].
        /// </summary>
        byte[] CRC_8 = new byte[61];
        private byte CRC_Sum;

        private int HidSmBusStatus;
        private uint numDevices;
        /// <summary>
        /// Handle from HidSmbus_Open, used by every read call and closed when a request fails.
        /// </summary>
        private IntPtr device;
        private ushort numBytesToRead;
        private byte status;
        private byte numBytesRead;
        private ushort vid = 0x10C4; /* default SLAB Vendor ID*/
        private ushort pid = 0xEA90; /* default SMBUS HID PID*/
        /// <summary>
        /// Read response layout used below: [0] low data byte, [1] high data byte, [2] checksum.
        /// </summary>
        private byte[] buffer = new byte[61];

        /// <summary>
        /// UI-thread timer that copies the shared readings into the labels; it runs from
        /// construction whatever the link state.
        /// </summary>
        private DispatcherTimer ThreadMAJ;
        private DispatcherTimer TestMAJ;
        private Window1 TestWindow;
        /// <summary>
        /// Latches after the low-battery message so it appears once, until charge rises to 10 or
        /// more or charging is detected.
        /// </summary>
        private Boolean Avertissement;

        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

        public MainNotifyWindow()
        {
            extendedNotifyIcon = new ExtendedWindowsControls.ExtendedNotifyIcon();
            extendedNotifyIcon.MouseLeave += new ExtendedWindowsControls.ExtendedNotifyIcon.MouseLeaveHandler(extendedNotifyIcon_OnHideWindow);
            extendedNotifyIcon.MouseMove += new ExtendedWindowsControls.ExtendedNotifyIcon.MouseMoveHandler(extendedNotifyIcon_OnShowWindow);
            extendedNotifyIcon.targetNotifyIcon.Text = "Jauge Batterie";

            //Récupération depuis les ressources.
            string iconUriString = "pack://application:,,/Icon/battery-discharge-icone-4.ico";

            System.IO.Stream iconStream = System.Windows.Application.GetResourceStream(new Uri(iconUriString)).Stream;

            extendedNotifyIcon.targetNotifyIcon.Icon = new System.Drawing.Icon(iconStream);

            //Menu contextuel.
            contextMenu1 = new System.Windows.Forms.ContextMenu();
            menuItem1 = new System.Windows.Forms.MenuItem();
            menuItem2 = new System.Windows.Forms.MenuItem();
            // Initialize contextMenu1
            contextMenu1.MenuItems.AddRange(
                        new System.Windows.Forms.MenuItem[] { menuItem1 });

            // Initialize menuItem1
            menuItem1.Index = 0;
            menuItem1.Text = "Exit";
            menuItem1.Click += new System.EventHandler(menuItem1_Click);

            // Initialize menuItem2
            menuItem2.Index = 1;
            menuItem2.Text = "Afficher";

            // Attach the contextMenu parameter.
            extendedNotifyIcon.targetNotifyIcon.ContextMenu = this.contextMenu1;

            // Must come before the placement and opacity steps below, which read Width, Height and
            // uiGridMain from the XAML.
            InitializeComponent();

            SetWindowToBottomRightOfScreen();

            //Set initial control opacities to zero
            this.Opacity = 0; // this just sets the main window
            // Both start at 0, so the popup stays invisible until a mouse-move over the tray icon
            // shows it.
            uiGridMain.Opacity = 0;

            //
            // Find storyboard and attach event handlers
            //
            gridFadeOutStoryBoard = (Storyboard)this.TryFindResource("gridFadeOutStoryBoard");
            // TryFindResource gives null for a missing key, which would make this subscription
            // throw.
            gridFadeOutStoryBoard.Completed += new System.EventHandler(gridFadeOutStoryBoard_Completed);

            gridFadeInStoryBoard = (Storyboard)this.TryFindResource("gridFadeInStoryBoard");
            gridFadeInStoryBoard.Completed += new System.EventHandler(gridFadeInStoryBoard_Completed);

            //Usb Connection.
            Timer_CP2112_WAIT_CONNECT_1 = new System.Timers.Timer(3000);
            // Polls every 3 s for the adapter; it is enabled only when none was found at start or
            // after a failed request.
            Timer_CP2112_WAIT_CONNECT_1.Elapsed += new ElapsedEventHandler(Timer_CP2112_WAIT_CONNECT_1_Elapsed);

            // Starts at 1 ms so the first read cycle begins almost at once; its handler then
            // stretches the interval to 5 s.
            Timer_CP2112_SEQUENCE_1 = new System.Timers.Timer(1);
            Timer_CP2112_SEQUENCE_1.Elapsed += new ElapsedEventHandler(Timer_CP2112_SEQUENCE_1_Elapsed);

            // Each tick runs one step of the read state machine, so the four steps of a cycle span
            // about 800 ms.
            Timer_CP2112_READ_1 = new System.Timers.Timer(200);
            Timer_CP2112_READ_1.Elapsed += new ElapsedEventHandler(Timer_CP2112_READ_1_Elapsed);

            //Threads.
            ThreadMAJ = new DispatcherTimer();
            ThreadMAJ.Tick += new EventHandler(ThreadMAJ_Tick);
            ThreadMAJ.Interval = new TimeSpan(0, 0, 0, 0, 500);
            ThreadMAJ.Start();

            //Enumeration du périférique sur le bus.
            unsafe
            {
                // Counts attached devices with the default vendor and product IDs; if there is one
                // it is opened at once, otherwise polling starts.
                HidSmBusStatus = CP2112_DLL.HidSmbus_GetNumDevices(ref numDevices, vid, pid);

                if (numDevices != 0)
                {
                    Connect_CP2112();
                }
                else
                {
                    Timer_CP2112_WAIT_CONNECT_1.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Opens and configures the adapter, then starts the sequence timer that launches read
        /// cycles; it is reached from the constructor or from the 3 s poll.
        /// </summary>
        private void Connect_CP2112()
        {
            unsafe
            {
                // Set to 1 before any reply arrives, so the battery-error icon shows until a read
                // at step 1 sets 2.
                Connected = 1; // Periférique connecté.
                HidSmBusStatus = CP2112_DLL.HidSmbus_Open(ref device, 0, vid, pid);
                HidSmBusStatus = CP2112_DLL.HidSmbus_SetSmbusConfig(device, 80000, 2, 0, 180, 180, 0, 1);
                /* Write to hardware */
                Timer_CP2112_SEQUENCE_1.Enabled = true;
            }
        }

        private void Init_Var_BMS()
        {
            BMS_Voltage = 0;
            BMS_Current = 0;
            BMS_RSOC = 0;
            BMS_SOC = 0;
        }

        /// <summary>
        /// Raised on a thread-pool thread every 3 s while enabled; when no adapter is found, the
        /// adapter-error icon is shown because Connected is still 0.
        /// </summary>
        private void Timer_CP2112_WAIT_CONNECT_1_Elapsed(object sender, ElapsedEventArgs e)
        {
            unsafe
            {
                HidSmBusStatus = CP2112_DLL.HidSmbus_GetNumDevices(ref numDevices, vid, pid);
                if (numDevices != 0)
                {
                    // Disabled before connecting, so a further tick does not try to open the
                    // device again.
                    Timer_CP2112_WAIT_CONNECT_1.Enabled = false;
                    Connect_CP2112();
                }
                else
                {
                    /* If the target device with VID 0x10C4 and PID 0xEA90 was not found,
                 then change the icon */
                    SetNotifyIcon();
                }
            }
        }

        /// <summary>
        /// Fires every 5 s after its first tick and each time re-enables the 200 ms read timer,
        /// which disables itself at the end of a cycle.
        /// </summary>
        private void Timer_CP2112_SEQUENCE_1_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer_CP2112_READ_1.Enabled = true;
            Timer_CP2112_SEQUENCE_1.Interval = 5000;
        }

        /// <summary>
        /// Handles one step per tick: each case collects the reply to the request sent on the
        /// previous tick, checks it, then sends the next request.
        /// </summary>
        private void Timer_CP2112_READ_1_Elapsed(object sender, ElapsedEventArgs e)
        {
            unsafe
            {
                Byte[] targetAddress = new Byte[1];
                // Post-increment: the case for the current step runs while the next tick sees the
                // following step; steps past 3 fall to default.
                switch (MachineEtat_BMS++)
                {
                    // Step 0 only sends the request for register 0x09; its reply fills BMS_Voltage
                    // at step 1.
                    case 0:
                        /* Write address to device to read from internal address */
                        targetAddress[0] = 0x09;
                        CRC_8[0] = Adresse;
                        CRC_8[1] = targetAddress[0];
                        HidSmBusStatus = CP2112_DLL.HidSmbus_AddressReadRequest(device, Adresse, 3, 0x01, targetAddress);
                        // A failed request means the adapter is gone: release its handle and go
                        // back to polling for it.
                        if (HidSmBusStatus != 0)
                        {
                            CP2112_DLL.HidSmbus_Close(device);
                            Connected = 0;
                            Timer_CP2112_WAIT_CONNECT_1.Enabled = true;
                            // Resetting the step and stopping the read timer ends this cycle;
                            // SetNotifyIcon then shows the adapter-error icon because Connected is
                            // 0.
                            MachineEtat_BMS = 0;
                            Timer_CP2112_READ_1.Enabled = false;
                            SetNotifyIcon();
                        }
                        break;
                    case 1:
                        /* Data to be read from the I2C device.*/
                        numBytesToRead = 3;
                        /* Force a read response with the correct read target bytes*/
                        HidSmBusStatus = CP2112_DLL.HidSmbus_ForceReadResponse(device, numBytesToRead);
                        /* Get read response */
                        HidSmBusStatus = CP2112_DLL.HidSmbus_GetReadResponse(device, ref status, buffer, 61, ref numBytesRead);
                        // A zero status with at least one byte read counts as a live battery and
                        // sets Connected to 2.
                        if(HidSmBusStatus == 0 && numBytesRead != 0)
                        {
                            Connected = 2; // Périférique connecté.
                        }
                        else
                        {
                            Cpt_Erreur++;
                        }
                        // A bad status aborts the cycle at once, and otherwise the third
                        // accumulated empty reply does; either way Connected drops to 1 and the
                        // battery-error icon is shown.
                        if (HidSmBusStatus != 0 || Cpt_Erreur >= 3)
                        {
                            Cpt_Erreur = 0;
                            Connected = 1; // Périférique non trouvé.
                            MachineEtat_BMS = 0;
                            Timer_CP2112_READ_1.Enabled = false;
                            SetNotifyIcon();
                            return;
                        }
                        else
                        {
                            //Traitement de la valeur reçu.
                            CRC_8[2] = (byte)(Adresse + 1);
                            CRC_8[3] = buffer[0];
                            CRC_8[4] = buffer[1];
                            CRC_Sum = new CRC8Calc(CRC8_POLY.CRC8_CCITT).Checksum(CRC_8[0], CRC_8[1], CRC_8[2], CRC_8[3], CRC_8[4]);
                            if (buffer[2] == CRC_Sum)
                            {
                                // Low byte first: bytes 0x10, 0x30 give 0x3010 = 12304, shown as
                                // 12.304 V.
                                BMS_Voltage = (ushort)(buffer[1] * 256 + buffer[0]);
                            }
                        }
                        //Lecture du courant.
                        targetAddress[0] = 0x0a;
                        // The current request goes out in the same tick, and its address and
                        // register bytes stay in CRC_8 for the check at step 2.
                        CRC_8[0] = Adresse;
                        CRC_8[1] = targetAddress[0];
                        /* Write address to device to read from internal address */
                        HidSmBusStatus = CP2112_DLL.HidSmbus_AddressReadRequest(device, Adresse, 3, 0x01, targetAddress);
                        break;
                    // At this step only the checksum decides whether the reply is used; status and
                    // byte count do not change the flow.
                    case 2:
                        numBytesToRead = 3;
                        /* Force a read response with the correct read target bytes*/
                        HidSmBusStatus = CP2112_DLL.HidSmbus_ForceReadResponse(device, numBytesToRead);
                        /* Get read response */
                        HidSmBusStatus = CP2112_DLL.HidSmbus_GetReadResponse(device, ref status, buffer, 61, ref numBytesRead);
                        //Traitement de la valeur reçu.
                        CRC_8[2] = (byte)(Adresse + 1);
                        CRC_8[3] = buffer[0];
                        CRC_8[4] = buffer[1];
                        CRC_Sum = new CRC8Calc(CRC8_POLY.CRC8_CCITT).Checksum(CRC_8[0], CRC_8[1], CRC_8[2], CRC_8[3], CRC_8[4]);
                        if (buffer[2] == CRC_Sum)
                        {
                            // The cast to short makes the value signed: bytes 0x18, 0xFC give
                            // 0xFC18, which becomes -1000 and shows as -1 A.
                            BMS_Current = (short)(buffer[1] * 256 + buffer[0]);
                        }
                        //Lecture de l'état de charge.
                        targetAddress[0] = 0x0d;
                        CRC_8[0] = Adresse;
                        CRC_8[1] = targetAddress[0];
                        /* Write address to device to read from internal address */
                        HidSmBusStatus = CP2112_DLL.HidSmbus_AddressReadRequest(device, Adresse, 3, 0x01, targetAddress);
                        break;
                    case 3:
                        numBytesToRead = 3;
                        /* Force a read response with the correct read target bytes*/
                        HidSmBusStatus = CP2112_DLL.HidSmbus_ForceReadResponse(device, numBytesToRead);
                        /* Get read response */
                        HidSmBusStatus = CP2112_DLL.HidSmbus_GetReadResponse(device, ref status, buffer, 61, ref numBytesRead);
                        //Traitement de la valeur reçu.
                        CRC_8[2] = (byte)(Adresse + 1);
                        CRC_8[3] = buffer[0];
                        CRC_8[4] = buffer[1];
                        CRC_Sum = new CRC8Calc(CRC8_POLY.CRC8_CCITT).Checksum(CRC_8[0], CRC_8[1], CRC_8[2], CRC_8[3], CRC_8[4]);
                        if (buffer[2] == CRC_Sum)
                        {
                            // Only the low byte is kept as the percentage, though the high byte
                            // still counts in the checksum.
                            BMS_RSOC = buffer[0];
                        }
                        // Ends the cycle: the read timer stops and the step resets until the
                        // sequence timer re-enables it, then the icon is refreshed from the new
                        // readings.
                        Timer_CP2112_READ_1.Enabled = false;
                        MachineEtat_BMS = 0;
                        SetNotifyIcon();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs every 500 ms on the UI thread and shows the latest stored readings whether or not
        /// they are fresh; for example RSOC 45 shows "45 %" and sets the progress bar value to 45.
        /// </summary>
        private void ThreadMAJ_Tick(object sender, EventArgs e)
        {
            LabelSOC.Content = Convert.ToString(BMS_RSOC) + " %";
            Progress1.Value = BMS_RSOC;

            LabelVoltage.Content = Convert.ToString((float)BMS_Voltage / 1000) + " V";
            LabelCurrent.Content = Convert.ToString((float)BMS_Current / 1000) + " A";
        }

        /// <summary>
        /// Sets the tray icon and tooltip and may show the low-charge message. Connected 0 or 1
        /// returns early with an error icon, so charge level and charging state are only evaluated
        /// once a battery has answered; each path disposes the icon it replaces.
        /// </summary>
        private void SetNotifyIcon()
        {
            string snum = "0";
            string param = "";
            uint bat_value = 0;
            // Replaced below by a new icon, then disposed so that its handle is freed.
            System.Drawing.Icon ancienneIcone = extendedNotifyIcon.targetNotifyIcon.Icon;

            bat_value = BMS_RSOC;

            if (Connected == 0)
            {
                extendedNotifyIcon.targetNotifyIcon.Text = "Adaptateur non trouvé";
                param = "pack://application:,,/Icon/battery-adapter-error.ico";
                extendedNotifyIcon.targetNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri(param)).Stream);
                ancienneIcone.Dispose();
                return;
            }

            if (Connected == 1)
            {
                extendedNotifyIcon.targetNotifyIcon.Text = "Batterie non trouvé";
                param = "pack://application:,,/Icon/battery-BMS-error.ico";
                extendedNotifyIcon.targetNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri(param)).Stream);
                ancienneIcone.Dispose();
                return;
            }
            else
            {
                extendedNotifyIcon.targetNotifyIcon.Text = "Jauge Batterie";
            }

            // State_Charge here still holds the previous call's value, because it is recomputed
            // further down.
            if(bat_value < 10 && !Avertissement && !State_Charge)
            {
                Avertissement = true;
                // MessageBox.Show blocks the calling thread until it is dismissed; the flag is set
                // first, so calls made in the meantime do not raise a second box.
                System.Windows.MessageBox.Show("Votre batterie a besoin d'être rechargé !!!", "Avertissement");
            }
            if(bat_value >= 10)
            {
                Avertissement = false;
            }

            //Choix de l'icone.
            if(bat_value < 10)
            {
                snum = "0";
            }
            // Later checks overwrite earlier ones, so the highest threshold reached wins: 45 ends
            // at "2", 90 at "4", and anything under 10 stays "0".
            if(bat_value >= 10)
            {
                snum = "1";
            }
            if(bat_value >= 40)
            {
                snum = "2";
            }
            if(bat_value >= 60)
            {
                snum = "3";
            }
            if(bat_value >= 90)
            {
                snum = "4";
            }
           
            // Currents from -49 up, zero included, count as charging; -1000 selects the discharge
            // icon set.
            if(BMS_Current > -50)
            {
                State_Charge = true;
            }
            else
            {
                State_Charge = false;
            }

            if (State_Charge)
            {
                param = "pack://application:,,/Icon/battery-charging-icone-";
                // Charging clears the warning latch, so the message can appear again after the
                // next drop below 10.
                Avertissement = false;
            }
            else
            {
                param = "pack://application:,,/Icon/battery-discharge-icone-";
            }
            // For example, charging at level 2 loads battery-charging-icone-2.ico.
            param += snum + ".ico";
            extendedNotifyIcon.targetNotifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(new Uri(param)).Stream);
            ancienneIcone.Dispose();
        }

        /// <summary>
        /// Places the popup at the bottom right of the work area, extending 10 units past its width
        /// and 20 past its height.
        /// </summary>
        private void SetWindowToBottomRightOfScreen()
        {
            Left = SystemParameters.WorkArea.Width - this.Width + 10;
            Top = SystemParameters.WorkArea.Height - this.Height + 20;
        }

        /// <summary>
        /// Runs on tray-icon mouse-move: it cancels any fade-out, makes the window visible and
        /// topmost, snaps a half-faded panel to full, and fades in only from zero; a fully shown
        /// panel is left as is.
        /// </summary>
        private void extendedNotifyIcon_OnShowWindow()
        {
            gridFadeOutStoryBoard.Stop();

            this.Opacity = 1;
            Topmost = true;

            if (uiGridMain.Opacity > 0 && uiGridMain.Opacity < 1)
            {
                uiGridMain.Opacity = 1;
                return;
            }

            if (uiGridMain.Opacity == 0)
            {
                gridFadeInStoryBoard.Begin();
            }
        }

        /// <summary>
        /// When pinned, the popup stays open. A fully shown popup fades out and becomes transparent
        /// when the fade completes; a partly faded one is hidden at once.
        /// </summary>
        private void extendedNotifyIcon_OnHideWindow()
        {
            if (PinButton.IsChecked == true)
                return;

            gridFadeInStoryBoard.Stop();

            if (uiGridMain.Opacity == 1 && this.Opacity == 1)
            {
                gridFadeOutStoryBoard.Begin();
            }
            else
            {
                uiGridMain.Opacity = 0;
                this.Opacity = 0;
            }
        }

        #region Events

        /// <summary>
        /// Entering the popup stops the tray icon's mouse-leave from hiding it, so moving the
        /// pointer from the icon onto the window keeps it open.
        /// </summary>
        private void uiWindowMainNotification_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            extendedNotifyIcon.StopMouseLeaveEventFromFiring();
            gridFadeOutStoryBoard.Stop();
            uiGridMain.Opacity = 1;
        }

        /// <summary>
        /// Leaving the popup hides it under the same pin rule as leaving the tray icon.
        /// </summary>
        private void uiWindowMainNotification_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            extendedNotifyIcon_OnHideWindow();
        }

        /// <summary>
        /// The window stays at opacity 1 during the fade and drops to 0 only when the storyboard
        /// ends.
        /// </summary>
        private void gridFadeOutStoryBoard_Completed(object sender, EventArgs e)
        {
            this.Opacity = 0;
        }

        private void gridFadeInStoryBoard_Completed(object sender, EventArgs e)
        {
            this.Opacity = 1;
        }

        private void PinButton_Click(object sender, RoutedEventArgs e)
        {
            if (PinButton.IsChecked == true)
            {
                PinImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new Uri(@"pack://application:,,/Images/Pinned.png"));
            }
            else
            {
                PinImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new Uri(@"pack://application:,,/Images/Un-Pinned.png"));
            }
        }

        /// <summary>
        /// Disposes the tray icon before closing the window; the Exit menu item does the same.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            extendedNotifyIcon.Dispose();
            Close();
        }

        /// <summary>
        /// F12 toggles the test window. The first press creates it with a 500 ms timer that feeds
        /// its sliders into the readings; if it was closed by its own close box, the timer restarts
        /// and a new window opens; otherwise it is closed and cleared.
        /// </summary>
        private void EventKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.F12)
            {
                if (TestWindow == null)
                {
                    TestWindow = new Window1();
                    TestWindow.Closed += new EventHandler(TestWindow_Closed);
                    TestWindow.Show();
                    TestMAJ = new DispatcherTimer();
                    TestMAJ.Tick += new EventHandler(TestMAJ_Tick);
                    TestMAJ.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    TestMAJ.Start();
                }
                else
                {
                    // TestWindow still points at a window closed from its own close box, and that
                    // window is no longer loaded.
                    if(TestWindow.IsLoaded == false)
                    {
                        TestMAJ.Start();
                        TestWindow = new Window1();
                        TestWindow.Closed += new EventHandler(TestWindow_Closed);
                        TestWindow.Show();
                    }
                    else
                    {
                        TestMAJ.Stop();
                        TestWindow.Close();
                        TestWindow = null;
                    }
                }
            }
        }

        /// <summary>
        /// Slider values overwrite the readings and refresh the icon; they show in the icon only
        /// while Connected is 2, and the next successful read cycle replaces them.
        /// </summary>
        private void TestMAJ_Tick(object sender, EventArgs e)
        {
            BMS_RSOC = (ushort)TestWindow.SliderSOC.Value;
            BMS_Voltage = (ushort)TestWindow.SliderVoltage.Value;
            BMS_Current = (short)TestWindow.SliderCurrent.Value;
            SetNotifyIcon();
        }

        private void TestWindow_Closed(object sender, EventArgs e)
        {
            // Closed by F12 or by its own close box: its sliders no longer stand in for the
            // readings.
            TestMAJ.Stop();
        }

        //Event du menu contextuel.
        private void menuItem1_Click(object Sender, System.EventArgs e)
        {
            extendedNotifyIcon.Dispose();
            Close();
        }
        private void menuItem2_Click(object Sender, System.EventArgs e)
        {

        }
        #endregion Events
    }
}
