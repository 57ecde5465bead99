/*
 * The main window keeps one current settings document (profile, values and file path, held as an
 * AppInfo) and shows it through three bindable pages, each on a tab of its own. Documents come
 * from a profile's defaults, a file or the device, and every switch goes through SetAppInfo.
 * SetAppInfo stores the document, selects its profile in the combo and refreshes the title, the
 * undo and redo controls and every page. New, Open and Read from device reset the shared
 * HistoryManager, while a profile change is recorded as an undoable step. The form subscribes to
 * the history's Changed event in the constructor and unsubscribes in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mellenia.PluginApi.Options;
using Mellenia.Core;
using MenuScreens;
using Nodes;

namespace AboutDialogs
{
   public partial class MainForm2 : Form
   {
      /// <summary>
      /// Set once, when the type is first used; TryGetNumericOption passes it as one of the texts
      /// of its numeric query.
      /// </summary>
      private static string numericQueryText = ItemPickerForm.DecodeCachedStringC( 318208054 );

      /// <summary>
      /// The current document, replaced as a whole and assigned only in SetAppInfo; it is null
      /// until the constructor's SetAppInfo call, so nothing may read it before then.
      /// </summary>
      private AppInfo appInfo;
      /// <summary>
      /// The pages in tab order; the same array is refreshed by RefreshBindableControls and unbound
      /// when the form closes.
      /// </summary>
      private BindableControl[] bindableControls;
      /// <summary>
      /// Created once in the constructor and handed to every test window opened from the Tools
      /// menu, so all of them share it.
      /// </summary>
      private SerialTestEnvironment testEnvironment;

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private IContainer components;

      private TableLayoutPanel tableLayoutPanel;
      private TabControl tabControl;
      private MenuStrip menuStrip;
      private ToolStripMenuItem fileMenuItem;
      private ToolStripMenuItem exitMenuItem;
      private ToolStripMenuItem helpMenuItem;
      private ToolStripMenuItem aboutMenuItem;
      private FlowLayoutPanel toolbarPanel;
      private Button readDeviceButton;
      private ToolStripMenuItem toolsMenuItem;
      private ToolStripMenuItem diagnosticsMenuItem;
      private ToolStripMenuItem newMenuItem;
      private ToolStripSeparator fileSeparator1;
      private ToolStripMenuItem openMenuItem;
      private ToolStripMenuItem saveMenuItem;
      private ToolStripMenuItem saveAsMenuItem;
      private ToolStripSeparator fileSeparator2;
      private ComboBox profileComboBox;
      private ProgressPanel statusPanel;
      private Button writeDeviceButton;
      private ToolStripMenuItem editMenuItem;
      private ToolStripMenuItem undoMenuItem;
      private ToolStripMenuItem redoMenuItem;
      private ToolStripMenuItem homepageMenuItem;
      private Button undoButton;
      private Button redoButton;
      private ToolStripMenuItem debugMenuItem;
      internal ToolStripMenuItem addinManagerMenuItem;
      private ToolStripMenuItem collectMemoryMenuItem;
      private ToolStripMenuItem packetDumpMenuItem;

      public AppInfo AppInfo
      {
         get
         {
            return appInfo;
         }
      }

      public SerialTestEnvironment TestEnvironment
      {
         get
         {
            return testEnvironment;
         }
      }

      /// <summary>
      /// The order matters: the pages and the profile combo items must exist before SetAppInfo,
      /// because SetAppInfo refreshes the pages and selects the combo item at the profile's
      /// registry index.
      /// </summary>
      public MainForm2()
      {
         InitializeComponent();
         testEnvironment = new SerialTestEnvironment();
         bindableControls = new BindableControl[] { new MainForm(), new ComboSelection(), new OptionsForm() };
         // Each page fills a tab of its own; the tab handler expects the page as the tab's first
         // control.
         foreach( BindableControl control in bindableControls )
         {
            control.Profile = this;
            control.Dock = DockStyle.Fill;
            TabPage page = new TabPage( control.Title );
            page.Controls.Add( control );
            tabControl.TabPages.Add( page );
            control.RefreshBindings();
         }
         // The item is checked while the diagnostics run, which is while the flag is clear.
         diagnosticsMenuItem.Checked = !WaitCursorScope.IsFlagSet( AppSettings.Instance, 0, 0 );
         // The submenu builder gets the recent-files getter and OpenFromPath, and OpenFromPath
         // loads through LoadFile.
         MenuBuilder.BuildSubmenu( fileMenuItem, saveAsMenuItem, GetRecentFiles, OpenFromPath );
         // Matched by the removal in Dispose.
         HistoryManager.Instance.Changed += OnHistoryChanged;
         // Tools > Test opens the test window over the main window's test environment.
         toolsMenuItem.DropDownItems.Add( "Test...", null, delegate { new NodeHost( testEnvironment ).Show( this ); } );
         // The view combo lists the profiles a document can take, in the registry's order.
         foreach( SettingsProfile converter in ConverterRegistry.Converters )
         {
            profileComboBox.Items.Add( converter.Title );
         }
         // The first document is an untitled one of the first registered profile, so the registry
         // must not be empty.
         SetAppInfo( CreateDocument() );
         // Runs the tab handler once for the tab selected at start; it needs the tab pages added
         // by the loop above.
         tabControl_SelectedIndexChanged( this, EventArgs.Empty );
      }

      /// <summary>
      /// The path is null, which makes Save go through Save As.
      /// </summary>
      private static AppInfo CreateDocument()
      {
         SettingsProfile profile = ConverterRegistry.Converters[0];
         return new AppInfo( profile, profile.CreateDefaults(), null );
      }

      private void OnHistoryChanged( object sender, EventArgs e )
      {
         RefreshMenus();
      }

      private void RefreshTitle()
      {
         this.Text = appInfo.GetTitle();
      }

      /// <summary>
      /// Undo and redo, in the Edit menu and on the toolbar, are enabled only while the history
      /// can undo or redo.
      /// </summary>
      private void RefreshMenus()
      {
         undoMenuItem.Enabled = undoButton.Enabled = HistoryManager.Instance.CanUndo;
         redoMenuItem.Enabled = redoButton.Enabled = HistoryManager.Instance.CanRedo;
      }

      /// <summary>
      /// A file that cannot be read is reported and the open document stays, with its history; a
      /// file that is read starts the history afresh.
      /// </summary>
      private void LoadFile( string path )
      {
         SettingsProfile profile;
         PropertyBag values;
         try
         {
            values = SettingsStorage.LoadDocument( path, out profile );
         }
         catch( Exception e )
         {
            new BusyConfigGui( this ).Error( e.Message, null );
            return;
         }
         // Reached only after a successful read, so a file that fails is never added to the recent
         // list; no old path is replaced.
         ViewPanel.TouchRecentFile( GetRecentFiles(), path, null, 0, 0 );
         SetAppInfo( new AppInfo( profile, values, path ) );
         HistoryManager.Instance.Reset();
      }

      /// <summary>
      /// Writes the document to path, which becomes its file; the recent-files list takes the new
      /// path in place of the old one.
      /// </summary>
      private void SaveAs( string path )
      {
         try
         {
            SettingsStorage.SaveDocument( appInfo.Profile, appInfo.Values, path );
         }
         catch( Exception e )
         {
            new BusyConfigGui( this ).Error( e.Message, null );
            return;
         }
         // The old path is passed with the new one; for an untitled document it is null.
         ViewPanel.TouchRecentFile( GetRecentFiles(), path, appInfo.Path, 0, 0 );
         // Only the path changes, so the title follows the new file, and the history is kept,
         // unlike a load.
         SetAppInfo( new AppInfo( appInfo.Profile, appInfo.Values, path ) );
      }

      private void newMenuItem_Click( object sender, EventArgs e )
      {
         // Validate commits the value of the control being edited, so an edit made just before New
         // is not left pending.
         this.Validate();
         SetAppInfo( CreateDocument() );
         HistoryManager.Instance.Reset();
      }

      /// <summary>
      /// A document that has no file yet is saved through the Save As dialog.
      /// </summary>
      private void saveMenuItem_Click( object sender, EventArgs e )
      {
         this.Validate();
         // A null path marks a document that came from defaults or from the device.
         if( appInfo.Path == null )
         {
            saveAsMenuItem_Click( sender, e );
            return;
         }
         SaveAs( appInfo.Path );
      }

      /// <summary>
      /// The history throws when asked to undo or redo past its ends, so both handlers ask first.
      /// </summary>
      private void undoMenuItem_Click( object sender, EventArgs e )
      {
         if( HistoryManager.Instance.CanUndo )
         {
            HistoryManager.Instance.Undo();
         }
      }

      private void redoMenuItem_Click( object sender, EventArgs e )
      {
         if( HistoryManager.Instance.CanRedo )
         {
            HistoryManager.Instance.Redo();
         }
      }

      /// <summary>
      /// Reads the device's settings into a new document of its profile (DeviceLink), with a fresh
      /// history.
      /// </summary>
      private void readDeviceButton_Click( object sender, EventArgs e )
      {
         SettingsProfile profile;
         PropertyBag values;
         // When the read fails, the current document and its history stay as they were; a read
         // document has no file until it is saved.
         if( DeviceLink.Read( new BusyConfigGui( this ), out profile, out values ) )
         {
            SetAppInfo( new AppInfo( profile, values, null ) );
            HistoryManager.Instance.Reset();
         }
      }

      /// <summary>
      /// Writes the document's values to the device (DeviceLink).
      /// </summary>
      private void writeDeviceButton_Click( object sender, EventArgs e )
      {
         // Validating first sends a value still being edited along with the rest.
         this.Validate();
         DeviceLink.Write( new BusyConfigGui( this ), appInfo.Values );
      }

      /// <summary>
      /// Picking a profile gives the document that profile, as one undoable step: the values the
      /// new profile also has are kept, the others take its defaults.
      /// </summary>
      private void profileComboBox_SelectedIndexChanged( object sender, EventArgs e )
      {
         // The combo items were added in registry order, so the selected index is the registry
         // index.
         SettingsProfile profile = ConverterRegistry.Converters[profileComboBox.SelectedIndex];
         // SetAppInfo assigns appInfo before it sets the combo index, so this check stops the
         // change event it raises from recording a second step; reselecting the same profile does
         // nothing either.
         if( profile == appInfo.Profile )
         {
            return;
         }
         // Example: old values with keys A and B, new profile binding B and C; the result keeps B
         // from the old document, takes C from the defaults and drops A.
         PropertyBag values = profile.CreateDefaults();
         foreach( var entry in appInfo.Values )
         {
            if( profile.GetBinding( entry.Key ) != null )
            {
               values.Set( entry.Key, entry.Value );
            }
         }
         // Both whole documents are captured, so undo brings back the old profile and all its
         // values, including any the new profile dropped.
         AppInfo before = appInfo;
         AppInfo after = new AppInfo( profile, values, appInfo.Path );
         HistoryManager.Instance.RecordAction( () => SetAppInfo( after ), () => SetAppInfo( before ) );
      }

      private void debugMenuItem_Click( object sender, EventArgs e )
      {
         System.Diagnostics.Debugger.Break();
      }

      /// <summary>
      /// The dump shows the last settings block read from or written to the device (DeviceLink);
      /// until then there is nothing to dump.
      /// </summary>
      private bool TryGetPacket( out NodeRef node, out ByteSource source, out ByteBuffer packet )
      {
         return DeviceLink.TryGetPacket( out node, out source, out packet );
      }

      /// <summary>
      /// Every page rebinds and redraws, not just the one on the visible tab.
      /// </summary>
      private void RefreshBindableControls()
      {
         foreach( BindableControl control in bindableControls )
         {
            control.InvokeAllBindings();
            ViewPanel.RedrawControl( control, 397, 500 );
         }
      }

      private void aboutMenuItem_Click( object sender, EventArgs e )
      {
         using( AboutForm aboutForm = new AboutForm() )
         {
            aboutForm.ShowDialog( this );
         }
      }

      public bool PromptOpenFile( string defaultExt, string filter, out string path )
      {
         return ShowOpenFileDialog( this, defaultExt, filter, out path );
      }

      public static bool ShowOpenFileDialog( IWin32Window owner, string defaultExt, string filter, out string path )
      {
         return ShowFileDialog( owner, new OpenFileDialog(), defaultExt, filter, false, out path );
      }

      public bool PromptSaveFile( string defaultExt, string filter, out string path )
      {
         return ShowSaveFileDialog( this, defaultExt, filter, out path );
      }

      public static bool ShowSaveFileDialog( IWin32Window owner, string defaultExt, string filter, out string path )
      {
         return ShowFileDialog( owner, new SaveFileDialog(), defaultExt, filter, false, out path );
      }

      /// <summary>
      /// The using disposes the dialog the caller created; on cancel the path is null and the
      /// result false.
      /// </summary>
      private static bool ShowFileDialog( IWin32Window owner, FileDialog dialog, string defaultExt, string filter, bool option, out string path )
      {
         using( dialog )
         {
            ProgressPanel.ConfigureDialog( dialog, true, 712, 750 );
            dialog.AutoUpgradeEnabled = true;
            dialog.DefaultExt = defaultExt;
            dialog.Filter = filter;
            ProgressPanel.ConfigureDialog( dialog, option, 288, 263 );
            if( dialog.ShowDialog( owner ) == DialogResult.OK )
            {
               path = dialog.FileName;
               return true;
            }
            path = null;
            return false;
         }
      }

      /// <summary>
      /// On success the first result is read as a double; on cancel the value is 0 and the result
      /// false.
      /// </summary>
      public static bool TryGetNumericOption( IWin32Window owner, out double value )
      {
         object[] results;
         if( OptionsForm2.ShowOptions( new BusyConfigGui( owner ), OptionsQuery.CreateNumeric( ScaleSettingsPanel.DecodeString( 1087777862 ), ScaleSettingsPanel.DecodeString( 1087777863 ), numericQueryText, (double?)0d, (double?)1d, ItemPickerForm.DecodeCachedStringJ( 2075528037 ) ), out results ) )
         {
            value = (double)results[0];
            return true;
         }
         value = 0d;
         return false;
      }

      private void openMenuItem_Click( object sender, EventArgs e )
      {
         // The pending edit is committed before the dialog opens and before LoadFile can replace
         // the document.
         this.Validate();
         string path;
         if( this.PromptOpenFile( ItemPickerForm.DecodeCachedStringC( 318208065 ), ItemPickerForm.DecodeCachedStringC( 318208064 ), out path ) )
         {
            this.LoadFile( path );
         }
      }

      /// <summary>
      /// Unlike ShowFileDialog, this checks that the folder exists, asks before overwriting and
      /// always uses this form as the owner.
      /// </summary>
      public bool SaveFileWithDialog( string defaultExt, string filter, out string path )
      {
         SaveFileDialog dialog = new SaveFileDialog();
         ProgressPanel.ConfigureDialog( dialog, true, 18, 52 );
         dialog.AutoUpgradeEnabled = true;
         dialog.CheckPathExists = true;
         dialog.DefaultExt = defaultExt;
         dialog.Filter = filter;
         dialog.OverwritePrompt = true;
         ProgressPanel.ConfigureDialog( dialog, true, 914, 949 );
         using( dialog )
         {
            if( dialog.ShowDialog( this ) == DialogResult.OK )
            {
               path = dialog.FileName;
               return true;
            }
            path = null;
            return false;
         }
      }

      private void saveAsMenuItem_Click( object sender, EventArgs e )
      {
         this.Validate();
         string path;
         if( this.SaveFileWithDialog( ItemPickerForm.DecodeCachedStringU( 1309960127 ), ItemPickerForm.DecodeCachedStringU( 1309960124 ), out path ) )
         {
            this.SaveAs( path );
         }
      }

      /// <summary>
      /// With CheckOnClick the item has already toggled before Click is raised, so the flag is
      /// stored as the inverse of the new check state, as the constructor reads it; unchecking also
      /// turns the diagnostics off at once.
      /// </summary>
      private void diagnosticsMenuItem_Click( object sender, EventArgs e )
      {
         AboutForm.SetFlag( AppSettings.Instance, !diagnosticsMenuItem.Checked, 169, 202 );
         if( !diagnosticsMenuItem.Checked )
         {
            ProgressForm.Diagnostics.SetEnabled( false );
         }
      }

      private void addinManagerMenuItem_Click( object sender, EventArgs e )
      {
         // The lock is held while the dialog is open and while the add-ins reload, so other code
         // that locks the same root waits for both.
         lock( global::ApplicationContext.Current.GetSyncRoot() )
         {
            using( AddinManagerForm addinManager = new AddinManagerForm( global::ApplicationContext.Current.GetSetupService() ) )
            {
               addinManager.ShowDialog( this );
            }
            global::ApplicationContext.Current.ReloadAddins();
         }
      }

      private void MainForm2_FormClosed( object sender, FormClosedEventArgs e )
      {
         // Each page is unbound before Application.Exit, which closes the remaining forms and ends
         // the message loop.
         foreach( BindableControl control in bindableControls )
         {
            control.OnUnbind();
         }
         Application.Exit();
      }

      private void exitMenuItem_Click( object sender, EventArgs e )
      {
         // Close raises FormClosed, which unbinds the pages and exits the application.
         this.Validate();
         Close();
      }

      private void homepageMenuItem_Click( object sender, EventArgs e )
      {
         AboutForm.OpenHomepage();
      }

      /// <summary>
      /// Expects a selected tab whose first control is a BindableControl, as the constructor
      /// arranges; it rebinds only that page.
      /// </summary>
      private void tabControl_SelectedIndexChanged( object sender, EventArgs e )
      {
         ((BindableControl)this.tabControl.SelectedTab.Controls[0]).InvokeAllBindings();
      }

      /// <summary>
      /// Goes through the menu handler, so the same CanUndo check applies.
      /// </summary>
      private void undoButton_Click( object sender, EventArgs e )
      {
         this.undoMenuItem_Click( sender, e );
      }

      /// <summary>
      /// Goes through the menu handler, so the same CanRedo check applies.
      /// </summary>
      private void redoButton_Click( object sender, EventArgs e )
      {
         this.redoMenuItem_Click( sender, e );
      }

      /// <summary>
      /// After a header holding the count, the bytes are listed in decimal, 16 to a row, each row
      /// led by its starting offset. Example: a 20-byte packet gives a row at 0 with 16 values and
      /// a row at 16 with 4. An empty packet shows only the header.
      /// </summary>
      private void ShowPacketDump( ByteBuffer packet )
      {
         int count = OptionsForm.GetCount( packet, 151, 230 );
         string text = count.ToString() + ScaleSettingsPanel.DecodeSecondString( 555609110 );
         for( int i = 0; i < packet.Length; i++ )
         {
            if( i % 16 == 0 )
            {
               if( i > 0 )
               {
                  // The line break comes before each row after the first, so the text has no blank
                  // row at the start.
                  text = text + '\n';
               }
               text = text + i.ToString() + ItemPickerForm.DecodeCachedStringJ( 2075528036 );
            }
            else
            {
               text = text + ' ';
            }
            byte value = packet.GetByte( i );
            text = text + value.ToString();
         }
         MessageBox.Show( this, text, ItemPickerForm.DecodeCachedStringU( 1309960125 ) );
      }

      /// <summary>
      /// When there is no packet yet, nothing is shown.
      /// </summary>
      private void packetDumpMenuItem_Click( object sender, EventArgs e )
      {
         NodeRef node;
         ByteSource source;
         ByteBuffer packet;
         if( TryGetPacket( out node, out source, out packet ) )
         {
            ShowPacketDump( packet );
         }
      }

      private void collectMemoryMenuItem_Click( object sender, EventArgs e )
      {
         AboutForm.CollectMemory( 311, 358 );
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose( bool disposing )
      {
         if( disposing && components != null )
         {
            components.Dispose();
         }
         if( disposing )
         {
            // Without this, the singleton history would keep a reference to this form and keep
            // calling RefreshMenus after disposal.
            HistoryManager.Instance.Changed -= OnHistoryChanged;
         }
         base.Dispose( disposing );
      }

      /// <summary>
      /// The layout is a one-column table: the toolbar in an auto-sized top row, the tabs filling
      /// the middle row and the status panel, at height 0, in the bottom row. Undo and redo start
      /// disabled until RefreshMenus runs, and the collect-memory, debug and packet-dump items are
      /// created hidden.
      /// </summary>
      private void InitializeComponent()
      {
         ComponentResourceManager resources = new ComponentResourceManager( typeof( MainForm2 ) );
         this.tableLayoutPanel = new TableLayoutPanel();
         this.tabControl = new TabControl();
         this.toolbarPanel = new FlowLayoutPanel();
         this.readDeviceButton = new Button();
         this.writeDeviceButton = new Button();
         this.profileComboBox = new ComboBox();
         this.undoButton = new Button();
         this.redoButton = new Button();
         this.statusPanel = new ProgressPanel();
         this.menuStrip = new MenuStrip();
         this.fileMenuItem = new ToolStripMenuItem();
         this.newMenuItem = new ToolStripMenuItem();
         this.fileSeparator1 = new ToolStripSeparator();
         this.openMenuItem = new ToolStripMenuItem();
         this.saveMenuItem = new ToolStripMenuItem();
         this.saveAsMenuItem = new ToolStripMenuItem();
         this.fileSeparator2 = new ToolStripSeparator();
         this.exitMenuItem = new ToolStripMenuItem();
         this.editMenuItem = new ToolStripMenuItem();
         this.undoMenuItem = new ToolStripMenuItem();
         this.redoMenuItem = new ToolStripMenuItem();
         this.toolsMenuItem = new ToolStripMenuItem();
         this.diagnosticsMenuItem = new ToolStripMenuItem();
         this.addinManagerMenuItem = new ToolStripMenuItem();
         this.helpMenuItem = new ToolStripMenuItem();
         this.homepageMenuItem = new ToolStripMenuItem();
         this.collectMemoryMenuItem = new ToolStripMenuItem();
         this.debugMenuItem = new ToolStripMenuItem();
         this.packetDumpMenuItem = new ToolStripMenuItem();
         this.aboutMenuItem = new ToolStripMenuItem();
         this.tableLayoutPanel.SuspendLayout();
         this.toolbarPanel.SuspendLayout();
         this.menuStrip.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.ColumnCount = 1;
         this.tableLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
         this.tableLayoutPanel.Controls.Add( this.tabControl, 0, 1 );
         this.tableLayoutPanel.Controls.Add( this.toolbarPanel, 0, 0 );
         this.tableLayoutPanel.Controls.Add( this.statusPanel, 0, 2 );
         this.tableLayoutPanel.Dock = DockStyle.Fill;
         this.tableLayoutPanel.Location = new Point( 0, 24 );
         this.tableLayoutPanel.Name = ScaleSettingsPanel.DecodeSecondString( 555609132 );
         this.tableLayoutPanel.RowCount = 3;
         this.tableLayoutPanel.RowStyles.Add( new RowStyle() );
         this.tableLayoutPanel.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
         this.tableLayoutPanel.RowStyles.Add( new RowStyle() );
         this.tableLayoutPanel.Size = new Size( 784, 388 );
         this.tableLayoutPanel.TabIndex = 0;
         // 
         // tabControl
         // 
         this.tabControl.Dock = DockStyle.Fill;
         this.tabControl.Location = new Point( 3, 39 );
         this.tabControl.Name = ScaleSettingsPanel.DecodeString( 1087777864 );
         this.tabControl.SelectedIndex = 0;
         this.tabControl.Size = new Size( 778, 346 );
         this.tabControl.TabIndex = 6;
         this.tabControl.SelectedIndexChanged += new EventHandler( this.tabControl_SelectedIndexChanged );
         // 
         // toolbarPanel
         // 
         this.toolbarPanel.AutoSize = true;
         this.toolbarPanel.Controls.Add( this.readDeviceButton );
         this.toolbarPanel.Controls.Add( this.writeDeviceButton );
         this.toolbarPanel.Controls.Add( this.profileComboBox );
         this.toolbarPanel.Controls.Add( this.undoButton );
         this.toolbarPanel.Controls.Add( this.redoButton );
         this.toolbarPanel.Dock = DockStyle.Top;
         this.toolbarPanel.Location = new Point( 3, 3 );
         this.toolbarPanel.Name = ScaleSettingsPanel.DecodeSecondString( 555609130 );
         this.toolbarPanel.Size = new Size( 778, 30 );
         this.toolbarPanel.TabIndex = 2;
         // 
         // readDeviceButton
         // 
         this.readDeviceButton.Location = new Point( 3, 3 );
         this.readDeviceButton.Name = ScaleSettingsPanel.DecodeString( 1087777865 );
         this.readDeviceButton.Size = new Size( 125, 24 );
         this.readDeviceButton.TabIndex = 1;
         this.readDeviceButton.Text = ItemPickerForm.DecodeCachedStringJ( 2075528039 );
         this.readDeviceButton.UseVisualStyleBackColor = true;
         this.readDeviceButton.Click += new EventHandler( this.readDeviceButton_Click );
         // 
         // writeDeviceButton
         // 
         this.writeDeviceButton.Location = new Point( 134, 3 );
         this.writeDeviceButton.Name = ScaleSettingsPanel.DecodeSecondString( 555609111 );
         this.writeDeviceButton.Size = new Size( 125, 24 );
         this.writeDeviceButton.TabIndex = 2;
         this.writeDeviceButton.Text = ItemPickerForm.DecodeCachedStringC( 318208079 );
         this.writeDeviceButton.UseVisualStyleBackColor = true;
         this.writeDeviceButton.Click += new EventHandler( this.writeDeviceButton_Click );
         // 
         // profileComboBox
         // 
         this.profileComboBox.Dock = DockStyle.Fill;
         this.profileComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
         this.profileComboBox.FormattingEnabled = true;
         this.profileComboBox.Location = new Point( 265, 5 );
         this.profileComboBox.Margin = new Padding( 3, 5, 3, 3 );
         this.profileComboBox.Name = ItemPickerForm.DecodeCachedStringJ( 2075528038 );
         this.profileComboBox.Size = new Size( 144, 21 );
         this.profileComboBox.TabIndex = 3;
         this.profileComboBox.SelectedIndexChanged += new EventHandler( this.profileComboBox_SelectedIndexChanged );
         // 
         // undoButton
         // 
         this.undoButton.Image = StringResources.GetUndoImage();
         this.undoButton.Location = new Point( 415, 3 );
         this.undoButton.Name = ScaleSettingsPanel.DecodeString( 1087777866 );
         this.undoButton.Size = new Size( 24, 24 );
         this.undoButton.TabIndex = 4;
         this.undoButton.UseVisualStyleBackColor = true;
         this.undoButton.Click += new EventHandler( this.undoButton_Click );
         // 
         // redoButton
         // 
         this.redoButton.Image = StringResources.GetRedoImage();
         this.redoButton.Location = new Point( 445, 3 );
         this.redoButton.Name = ScaleSettingsPanel.DecodeSecondString( 555609108 );
         this.redoButton.Size = new Size( 24, 24 );
         this.redoButton.TabIndex = 5;
         this.redoButton.UseVisualStyleBackColor = true;
         this.redoButton.Click += new EventHandler( this.redoButton_Click );
         // 
         // statusPanel
         // 
         this.statusPanel.BackColor = Color.LightYellow;
         this.statusPanel.Dock = DockStyle.Bottom;
         this.statusPanel.Location = new Point( 0, 389 );
         this.statusPanel.Margin = new Padding( 0 );
         this.statusPanel.Name = ScaleSettingsPanel.DecodeSecondString( 555609109 );
         this.statusPanel.Size = new Size( 784, 0 );
         this.statusPanel.TabIndex = 7;
         // 
         // menuStrip
         // 
         this.menuStrip.Items.AddRange( new ToolStripItem[] {
            this.fileMenuItem,
            this.editMenuItem,
            this.toolsMenuItem,
            this.helpMenuItem} );
         this.menuStrip.Location = new Point( 0, 0 );
         this.menuStrip.Name = ItemPickerForm.DecodeCachedStringC( 318208078 );
         this.menuStrip.Size = new Size( 784, 24 );
         this.menuStrip.TabIndex = 1;
         this.menuStrip.Text = ScaleSettingsPanel.DecodeString( 1087777867 );
         // 
         // fileMenuItem
         // 
         this.fileMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
            this.newMenuItem,
            this.fileSeparator1,
            this.openMenuItem,
            this.saveMenuItem,
            this.saveAsMenuItem,
            this.fileSeparator2,
            this.exitMenuItem} );
         this.fileMenuItem.Name = ItemPickerForm.DecodeCachedStringJ( 2075528041 );
         this.fileMenuItem.Size = new Size( 35, 20 );
         this.fileMenuItem.Text = ItemPickerForm.DecodeCachedStringC( 318208077 );
         // 
         // newMenuItem
         // 
         this.newMenuItem.Name = ScaleSettingsPanel.DecodeString( 1087777868 );
         this.newMenuItem.ShortcutKeys = Keys.Control | Keys.N;
         this.newMenuItem.Size = new Size( 185, 22 );
         this.newMenuItem.Text = ScaleSettingsPanel.DecodeString( 1087777869 );
         this.newMenuItem.Click += new EventHandler( this.newMenuItem_Click );
         // 
         // fileSeparator1
         // 
         this.fileSeparator1.Name = ItemPickerForm.DecodeCachedStringC( 318208076 );
         this.fileSeparator1.Size = new Size( 182, 6 );
         // 
         // openMenuItem
         // 
         this.openMenuItem.Name = ItemPickerForm.DecodeCachedStringU( 1309960114 );
         this.openMenuItem.ShortcutKeys = Keys.Control | Keys.O;
         this.openMenuItem.Size = new Size( 185, 22 );
         this.openMenuItem.Text = ItemPickerForm.DecodeCachedStringU( 1309960115 );
         this.openMenuItem.Click += new EventHandler( this.openMenuItem_Click );
         // 
         // saveMenuItem
         // 
         this.saveMenuItem.Name = ScaleSettingsPanel.DecodeSecondString( 555609106 );
         this.saveMenuItem.ShortcutKeys = Keys.Control | Keys.S;
         this.saveMenuItem.Size = new Size( 185, 22 );
         this.saveMenuItem.Text = ScaleSettingsPanel.DecodeSecondString( 555609107 );
         this.saveMenuItem.Click += new EventHandler( this.saveMenuItem_Click );
         // 
         // saveAsMenuItem
         // 
         this.saveAsMenuItem.Name = ScaleSettingsPanel.DecodeString( 1087777870 );
         this.saveAsMenuItem.Size = new Size( 185, 22 );
         this.saveAsMenuItem.Text = ItemPickerForm.DecodeCachedStringC( 318208075 );
         this.saveAsMenuItem.Click += new EventHandler( this.saveAsMenuItem_Click );
         // 
         // fileSeparator2
         // 
         this.fileSeparator2.Name = ItemPickerForm.DecodeCachedStringJ( 2075528040 );
         this.fileSeparator2.Size = new Size( 182, 6 );
         // 
         // exitMenuItem
         // 
         this.exitMenuItem.Name = ScaleSettingsPanel.DecodeSecondString( 555609104 );
         this.exitMenuItem.Size = new Size( 185, 22 );
         this.exitMenuItem.Text = ScaleSettingsPanel.DecodeString( 1087777871 );
         this.exitMenuItem.Click += new EventHandler( this.exitMenuItem_Click );
         // 
         // editMenuItem
         // 
         this.editMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
            this.undoMenuItem,
            this.redoMenuItem} );
         this.editMenuItem.Name = ScaleSettingsPanel.DecodeSecondString( 555609105 );
         this.editMenuItem.Size = new Size( 37, 20 );
         this.editMenuItem.Text = ItemPickerForm.DecodeCachedStringU( 1309960112 );
         // 
         // undoMenuItem
         // 
         this.undoMenuItem.Enabled = false;
         this.undoMenuItem.Name = ScaleSettingsPanel.DecodeString( 1087777840 );
         this.undoMenuItem.ShortcutKeys = Keys.Control | Keys.Z;
         this.undoMenuItem.Size = new Size( 137, 22 );
         this.undoMenuItem.Text = ScaleSettingsPanel.DecodeString( 1087777841 );
         this.undoMenuItem.Click += new EventHandler( this.undoMenuItem_Click );
         // 
         // redoMenuItem
         // 
         this.redoMenuItem.Enabled = false;
         this.redoMenuItem.Name = ScaleSettingsPanel.DecodeSecondString( 555609118 );
         this.redoMenuItem.ShortcutKeys = Keys.Control | Keys.Y;
         this.redoMenuItem.Size = new Size( 137, 22 );
         this.redoMenuItem.Text = ScaleSettingsPanel.DecodeSecondString( 555609119 );
         this.redoMenuItem.Click += new EventHandler( this.redoMenuItem_Click );
         // 
         // toolsMenuItem
         // 
         this.toolsMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
            this.diagnosticsMenuItem,
            this.addinManagerMenuItem} );
         this.toolsMenuItem.Name = ScaleSettingsPanel.DecodeSecondString( 555609116 );
         this.toolsMenuItem.Size = new Size( 56, 20 );
         this.toolsMenuItem.Text = ItemPickerForm.DecodeCachedStringU( 1309960113 );
         // 
         // diagnosticsMenuItem
         // 
         this.diagnosticsMenuItem.CheckOnClick = true;
         this.diagnosticsMenuItem.Name = ScaleSettingsPanel.DecodeString( 1087777842 );
         this.diagnosticsMenuItem.Size = new Size( 230, 22 );
         this.diagnosticsMenuItem.Text = ItemPickerForm.DecodeCachedStringC( 318208074 );
         this.diagnosticsMenuItem.Click += new EventHandler( this.diagnosticsMenuItem_Click );
         // 
         // addinManagerMenuItem
         // 
         this.addinManagerMenuItem.Name = ItemPickerForm.DecodeCachedStringJ( 2075528043 );
         this.addinManagerMenuItem.Size = new Size( 230, 22 );
         this.addinManagerMenuItem.Text = ItemPickerForm.DecodeCachedStringU( 1309960118 );
         this.addinManagerMenuItem.Click += new EventHandler( this.addinManagerMenuItem_Click );
         // 
         // helpMenuItem
         // 
         this.helpMenuItem.DropDownItems.AddRange( new ToolStripItem[] {
            this.homepageMenuItem,
            this.collectMemoryMenuItem,
            this.debugMenuItem,
            this.packetDumpMenuItem,
            this.aboutMenuItem} );
         this.helpMenuItem.Name = ItemPickerForm.DecodeCachedStringU( 1309960119 );
         this.helpMenuItem.Size = new Size( 40, 20 );
         this.helpMenuItem.Text = ItemPickerForm.DecodeCachedStringJ( 2075528042 );
         // 
         // homepageMenuItem
         // 
         this.homepageMenuItem.Name = ItemPickerForm.DecodeCachedStringC( 318208073 );
         this.homepageMenuItem.Size = new Size( 130, 22 );
         this.homepageMenuItem.Text = ItemPickerForm.DecodeCachedStringJ( 2075528045 );
         this.homepageMenuItem.Click += new EventHandler( this.homepageMenuItem_Click );
         // 
         // collectMemoryMenuItem
         // 
         this.collectMemoryMenuItem.Name = ItemPickerForm.DecodeCachedStringU( 1309960116 );
         this.collectMemoryMenuItem.Size = new Size( 130, 22 );
         this.collectMemoryMenuItem.Visible = false;
         this.collectMemoryMenuItem.Click += new EventHandler( this.collectMemoryMenuItem_Click );
         // 
         // debugMenuItem
         // 
         this.debugMenuItem.Name = ScaleSettingsPanel.DecodeSecondString( 555609117 );
         this.debugMenuItem.Size = new Size( 130, 22 );
         this.debugMenuItem.Visible = false;
         this.debugMenuItem.Click += new EventHandler( this.debugMenuItem_Click );
         // 
         // packetDumpMenuItem
         // 
         this.packetDumpMenuItem.Name = ScaleSettingsPanel.DecodeString( 1087777843 );
         this.packetDumpMenuItem.Size = new Size( 130, 22 );
         this.packetDumpMenuItem.Text = ItemPickerForm.DecodeCachedStringC( 318208072 );
         this.packetDumpMenuItem.Visible = false;
         this.packetDumpMenuItem.Click += new EventHandler( this.packetDumpMenuItem_Click );
         // 
         // aboutMenuItem
         // 
         this.aboutMenuItem.Name = ScaleSettingsPanel.DecodeString( 1087777844 );
         this.aboutMenuItem.Size = new Size( 130, 22 );
         this.aboutMenuItem.Text = ItemPickerForm.DecodeCachedStringC( 318208055 );
         this.aboutMenuItem.Click += new EventHandler( this.aboutMenuItem_Click );
         // 
         // MainForm2
         // 
         this.AutoScaleDimensions = new SizeF( 6F, 13F );
         this.AutoScaleMode = AutoScaleMode.Font;
         this.ClientSize = new Size( 784, 412 );
         this.Controls.Add( this.tableLayoutPanel );
         this.Controls.Add( this.menuStrip );
         this.Icon = ((Icon)resources.GetObject( ItemPickerForm.DecodeCachedStringU( 1309960117 ) ));
         this.MainMenuStrip = this.menuStrip;
         this.Name = ScaleSettingsPanel.DecodeString( 1087777845 );
         this.StartPosition = FormStartPosition.WindowsDefaultBounds;
         this.WindowState = FormWindowState.Maximized;
         this.FormClosed += new FormClosedEventHandler( this.MainForm2_FormClosed );
         this.tableLayoutPanel.ResumeLayout( false );
         this.tableLayoutPanel.PerformLayout();
         this.toolbarPanel.ResumeLayout( false );
         this.menuStrip.ResumeLayout( false );
         this.menuStrip.PerformLayout();
         this.ResumeLayout( false );
         this.PerformLayout();
      }

      /// <summary>
      /// The list is fetched again from the settings singleton on each call, not cached in the
      /// form.
      /// </summary>
      private static RecentFileList GetRecentFiles()
      {
         return ItemPickerForm.GetRecentFiles( AppSettings.Instance, 447, 501 );
      }

      private void OpenFromPath( string path )
      {
         this.LoadFile( path );
      }

      private AppInfo GetAppInfo()
      {
         return appInfo;
      }

      /// <summary>
      /// The single path for changing the document: the title, the undo and redo state and every
      /// page follow each switch, including those made by undo and redo of a profile change.
      /// </summary>
      private void SetAppInfo( AppInfo info )
      {
         // appInfo must be set before SelectedIndex, because setting the index raises the combo's
         // change handler, which compares against appInfo.Profile.
         appInfo = info;
         profileComboBox.SelectedIndex = ConverterRegistry.Converters.IndexOf( info.Profile );
         RefreshTitle();
         RefreshMenus();
         RefreshBindableControls();
      }

      private static string GetBindingName( Slot key )
      {
         return WaitCursorScope.GetName( key.Address, 978, 985 );
      }
   }
}
