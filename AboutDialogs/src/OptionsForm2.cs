using System;
using System.Linq;
using System.Windows.Forms;
using Mellenia.PluginApi.Options;

namespace AboutDialogs
{
	public class OptionsForm2 : Form
	{
		#region Member fields
		private Label[] labels;
		private Control[] controls;
		private Func<object>[] gets;
		private IField[] fields;
		private object[] values;
		#endregion

		#region GUI members
		private System.ComponentModel.IContainer components;

		private TableLayoutPanel panel1;
		private TableLayoutPanel panel2;
		private TableLayoutPanel tableLayoutPanel1;
		private Button btnOk;
		private Button btnCancel;
		#endregion

		public OptionsForm2()
		{
			InitializeComponent();
		}

		private void MoveToNextControl( IField[] fields, int control )
		{
			// is this the last control?
			if( control == fields.Length - 1 )
				btnOk.PerformClick();
			// else move on to the next
			else
				controls[control + 1].Focus();
		}

		private void SetupEnterKey( IField[] fields, int control, Control ctrl )
		{
			ctrl.KeyDown += ( sender, e ) =>
			{
				if( e.KeyCode == Keys.Return )
				{
					MoveToNextControl( fields, control );
					e.SuppressKeyPress = e.Handled = true;
				}
			};
		}

		private TextBox CreateTextBoxControl( IField[] fields, int control, object value, bool rtAlignText )
		{
			var ctrl = new TextBox
			{
				Dock = DockStyle.Fill,
				Text = ( value ?? string.Empty ).ToString(),
			};
			ctrl.Select( 0, ctrl.TextLength );
			ctrl.TextAlign = ( rtAlignText ? HorizontalAlignment.Right : HorizontalAlignment.Left );
			SetupEnterKey( fields, control, ctrl );
			return ctrl;
		}

		private bool Validate( int index )
		{
			// get the field information from the GUI field
			var value = gets[index]();

			// attempt to validate it
			string reason;
			if( fields[index].Validate( ref value, out reason ) )
				values[index] = value;
			// report an error
			else
			{
				MessageBox.Show( this, reason ?? "Unknown Error", "Error Saving Value", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}
			// success
			return true;
		}

		internal static bool ShowOptions( BusyConfigGui owner, OptionsQuery query, out object[] values )
		{
			// null query?
			if( query == null )
			{
				values = null;
				return false;
			}

			// create the form
			var form = new OptionsForm2();

			// run the method
			return form.BuildAndShow( owner, query, out values );
		}

		internal bool BuildAndShow( BusyConfigGui owner, OptionsQuery query, out object[] values )
		{
			MaximumSize = new System.Drawing.Size( 320, 420 );

			// set the caption
			Text = query.Title ?? "Confirm";

			// save references to the fields
			fields = query.Fields.ToArray();
			// convert the fields into controls
			labels = new Label[fields.Length];
			{
				controls = new Control[fields.Length];
				gets = new Func<object>[fields.Length];
				this.values = new object[fields.Length];

				// stop table layout while adding controls
				tableLayoutPanel1.SuspendLayout();

				// Set their sizes
				tableLayoutPanel1.RowCount = ( fields.Length + 1 );
				while( tableLayoutPanel1.RowStyles.Count < fields.Length )
				{
					tableLayoutPanel1.RowStyles.Add( new RowStyle( SizeType.Absolute, 24 ) );
				}

				// add each control
				tableLayoutPanel1.RowStyles.Add( new RowStyle( SizeType.Percent, 100 ) );
				for( var i = 0; i < fields.Length; i++ )
				{
					var index = i;
					var field = fields[i];

					// the message
					var label = new Label
					{
						AutoSize = true,
						Dock = DockStyle.Fill,
						Text = field.Message ?? string.Empty,
						TextAlign = System.Drawing.ContentAlignment.MiddleLeft,
					};
					tableLayoutPanel1.Controls.Add( label, 0, i );
					labels[i] = label;

					// create the field's control
					Control inputCtrl = null;
					Control panelCtrl = null;

					// buttons are handled differently
					var button = ( field as IButtonField );
					if( button != null )
					{
						var buttonCtrl = new Button
						{
							Dock = DockStyle.Fill,
							Text = button.ButtonText ?? "Browse...",
						};

						buttonCtrl.Tag = field.Value;
						buttonCtrl.Click += ( sender, e ) => { buttonCtrl.Tag = button.ButtonClick( buttonCtrl.Tag, owner ); };
						gets[i] = () => buttonCtrl.Tag;
						inputCtrl = buttonCtrl;
					}

					// checkboxes are handled seperately
					var checkbox = ( field as ICheckBoxField );
					if( inputCtrl == null && checkbox != null )
					{
						var checkCtrl = new CheckBox
						{
							Checked = (bool)checkbox.Value,
							Dock = DockStyle.Fill,
							Text = checkbox.CheckBoxText,
						};
						SetupEnterKey( fields, i, checkCtrl );
						inputCtrl = checkCtrl;
						gets[i] = () => { return checkCtrl.Checked; };
					}
					if( inputCtrl == null )
					{
						var filename = ( field as IFilenameField );
						if( filename != null )
						{
							// create the base sub-panel
							var subctrl = new TableLayoutPanel
							{
								Height = 24,
								Dock = DockStyle.Fill,
								AutoSize = true,
								Margin = new Padding( 0 ),
								Padding = new Padding( 0 ),
							};
							subctrl.SuspendLayout();
							subctrl.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100 ) );
							subctrl.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 27 ) );

							// The filename textbox control
							var filenameCtrl = CreateTextBoxControl( fields, i, field.Value, field is ITextBoxField && ((ITextBoxField)field).RightAlign );
							subctrl.RowStyles.Add( new RowStyle( SizeType.Absolute, 24 ) );
							label.AutoSize = false;
							label.Height = filenameCtrl.Height;
							subctrl.Controls.Add( filenameCtrl, 0, 0 );

							// The "..." button control
							var buttonctrl = new Button
							{
								Width = 24,
								Height = 24,
								Margin = new Padding( 0 ),
								Padding = new Padding( 0 ),
								Text = "...",
							};
							buttonctrl.Click += ( sender, e ) =>
							{
								// show a file dialog
								var filename2 = owner.ShowFileDialog( filename.DefaultExtension, filename.Filter, filename.Saving );
								if( filename2 != null )
								{
									filenameCtrl.Text = filename2.Trim();
									filenameCtrl.Select( 0, filenameCtrl.TextLength );
									// make sure it's still focused
									filenameCtrl.Focus();
								}
							};
							subctrl.Controls.Add( buttonctrl, 1, 0 );

							// somehow resume layouts
							subctrl.ResumeLayout();

							// keep the other stuff
							panelCtrl = subctrl;
							inputCtrl = filenameCtrl;

							// save the getter method
							gets[i] = () => filenameCtrl.Text;
						}
						else
						{
							// Create a standard text box
							var inputCtrl2 = CreateTextBoxControl( fields, i, field != null ? field.Value : null, field is ITextBoxField && ( (ITextBoxField)field ).RightAlign );
							gets[i] = () => inputCtrl2.Text;
							inputCtrl = inputCtrl2;
						}
					}

					// Set validation
					inputCtrl.Validating += ( sender, e ) => { if( !Validate( index ) ) e.Cancel = true; };
					inputCtrl.TabIndex = ( 25 + i );
					controls[i] = inputCtrl;
					tableLayoutPanel1.Controls.Add( panelCtrl ?? inputCtrl, 1, i );
				}

				// resume table layout after adding
				tableLayoutPanel1.ResumeLayout( true );

				// Setup button tab indices
				btnOk.TabIndex = 25 + fields.Length;
				btnCancel.TabIndex = 25 + fields.Length + 1;
			}

			// Focus the first control; setup the owner window
			controls[0].Select();
			var wnd = owner.CurrentOwner();
			owner.PushOwner( this );
			try
			{
				if( ShowDialog( wnd ) != DialogResult.OK )
				{
					values = null;
					return false;
				}
			}
			finally
			{
				owner.PopOwner();
			}
			// done
			values = this.values;
			return true;
		}

		private void OptionsForm_Paint( object sender, PaintEventArgs e )
		{
			ControlPaint.DrawBorder3D( e.Graphics, 0, 0, Width, Height, Border3DStyle.Raised );
		}

		private void btnOk_Click( object sender, EventArgs e )
		{
			for( var i = 0; i < this.values.Length; i++ )
			{
				if( !Validate( i ) )
					return;
			}
			DialogResult = DialogResult.OK;
			this.Close();
		}

		// The two integer arguments are ignored.
		internal static void SetLocation( Control control, System.Drawing.Point location, int key1, int key2 )
		{
			control.Location = location;
		}

		// The two integer arguments select the value: 112 the node's width, 113 its top (Y).
		internal static double GetScale( Nodes.SizedNode node, int key1, int key2 )
		{
			return ( key1 ^ key2 ) == 112 ? node.Width : node.Y;
		}

		/// <summary>
		/// The release of a GUI panel button. The two integer arguments are ignored.
		/// </summary>
		internal static void ReleaseButton( Nodes.ButtonTestNode node, int key1, int key2 )
		{
			node.Stop();
		}

		// The two integer arguments are ignored.
		internal static object GetItemTag( ListViewItem item, int key1, int key2 )
		{
			return item.Tag;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			panel1 = new TableLayoutPanel();
			panel2 = new TableLayoutPanel();
			btnOk = new Button();
			btnCancel = new Button();
			tableLayoutPanel1 = new TableLayoutPanel();
			panel1.SuspendLayout();
			panel2.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.AutoSize = true;
			panel1.BackColor = System.Drawing.Color.Transparent;
			panel1.ColumnCount = 1;
			panel1.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
			panel1.Controls.Add( panel2, 0, 1 );
			panel1.Controls.Add( tableLayoutPanel1, 0, 0 );
			panel1.Dock = DockStyle.Fill;
			panel1.Location = new System.Drawing.Point( 0, 0 );
			panel1.Name = "panel1";
			panel1.RowCount = 2;
			panel1.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
			panel1.RowStyles.Add( new RowStyle() );
			panel1.Size = new System.Drawing.Size( 259, 160 );
			panel1.TabIndex = 9;
			// 
			// panel2
			// 
			panel2.ColumnCount = 3;
			panel2.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
			panel2.ColumnStyles.Add( new ColumnStyle() );
			panel2.ColumnStyles.Add( new ColumnStyle() );
			panel2.Controls.Add( btnOk, 1, 0 );
			panel2.Controls.Add( btnCancel, 2, 0 );
			panel2.Dock = DockStyle.Fill;
			panel2.Location = new System.Drawing.Point( 0, 130 );
			panel2.Margin = new Padding( 0 );
			panel2.Name = "panel2";
			panel2.RowCount = 1;
			panel2.RowStyles.Add( new RowStyle() );
			panel2.Size = new System.Drawing.Size( 259, 30 );
			panel2.TabIndex = 0;
			// 
			// btnOk
			// 
			btnOk.Location = new System.Drawing.Point( 106, 3 );
			btnOk.Name = "btnOk";
			btnOk.Size = new System.Drawing.Size( 72, 24 );
			btnOk.TabIndex = 1000;
			btnOk.Text = "OK";
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += btnOk_Click;
			// 
			// btnCancel
			// 
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point( 184, 3 );
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size( 72, 24 );
			btnCancel.TabIndex = 1001;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.AutoSize = true;
			tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
			tableLayoutPanel1.ColumnCount = 2;
			tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
			tableLayoutPanel1.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel1.Location = new System.Drawing.Point( 0, 3 );
			tableLayoutPanel1.Margin = new System.Windows.Forms.Padding( 0, 3, 0, 3 );
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add( new RowStyle() );
			tableLayoutPanel1.Size = new System.Drawing.Size( 259, 124 );
			tableLayoutPanel1.TabIndex = 1;
			//
			// OptionsForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			ClientSize = new System.Drawing.Size( 259, 160 );
			ControlBox = false;
			Controls.Add( panel1 );
			FormBorderStyle = FormBorderStyle.None;
			MaximizeBox = false;
			Name = "OptionsForm";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Options";
			Paint += OptionsForm_Paint;
			panel1.ResumeLayout( false );
			panel1.PerformLayout();
			panel2.ResumeLayout( false );
			ResumeLayout( false );
			PerformLayout();
		}

		// The two integer arguments are ignored.
		internal static void RotateGraphics( System.Drawing.Graphics graphics, float angle, int key1, int key2 )
		{
			graphics.RotateTransform( angle );
		}
	}
}
