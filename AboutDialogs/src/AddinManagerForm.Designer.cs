namespace AboutDialogs
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;

	public partial class AddinManagerForm : Form
	{
		private IContainer components;
		private TableLayoutPanel buttonPanel;
		private Button okButton;
		private Button installFromFileButton;
		private TableLayoutPanel mainBox;
		private TabControl tabControl;
		private TabPage availableTab;
		private TabPage repositoriesTab;
		private TabPage installedTab;
		private TableLayoutPanel installedLayout;
		private ListView installedListView;
		private FlowLayoutPanel installedButtonPanel;
		private Button uninstallButton;
		private TableLayoutPanel availableLayout;
		private ListView availableListView;
		private FlowLayoutPanel availableButtonPanel;
		private Button installButton;
		private Label entryDescriptionLabel;
		private TableLayoutPanel repositoriesLayout;
		private ListView repositoriesListView;
		private FlowLayoutPanel repositoriesButtonPanel;
		private Button addRepositoryButton;
		private Button removeRepositoryButton;
		private Button reloadButton;
		private Label addinDescriptionLabel;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinManagerForm));
			buttonPanel = new System.Windows.Forms.TableLayoutPanel();
			okButton = new System.Windows.Forms.Button();
			installFromFileButton = new System.Windows.Forms.Button();
			mainBox = new System.Windows.Forms.TableLayoutPanel();
			tabControl = new System.Windows.Forms.TabControl();
			installedTab = new System.Windows.Forms.TabPage();
			installedLayout = new System.Windows.Forms.TableLayoutPanel();
			installedListView = new System.Windows.Forms.ListView();
			installedButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
			uninstallButton = new System.Windows.Forms.Button();
			availableTab = new System.Windows.Forms.TabPage();
			availableLayout = new System.Windows.Forms.TableLayoutPanel();
			availableListView = new System.Windows.Forms.ListView();
			availableButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
			reloadButton = new System.Windows.Forms.Button();
			installButton = new System.Windows.Forms.Button();
			entryDescriptionLabel = new System.Windows.Forms.Label();
			repositoriesTab = new System.Windows.Forms.TabPage();
			repositoriesLayout = new System.Windows.Forms.TableLayoutPanel();
			repositoriesListView = new System.Windows.Forms.ListView();
			repositoriesButtonPanel = new System.Windows.Forms.FlowLayoutPanel();
			addRepositoryButton = new System.Windows.Forms.Button();
			removeRepositoryButton = new System.Windows.Forms.Button();
			addinDescriptionLabel = new System.Windows.Forms.Label();
			buttonPanel.SuspendLayout();
			mainBox.SuspendLayout();
			tabControl.SuspendLayout();
			installedTab.SuspendLayout();
			installedLayout.SuspendLayout();
			installedButtonPanel.SuspendLayout();
			availableTab.SuspendLayout();
			availableLayout.SuspendLayout();
			availableButtonPanel.SuspendLayout();
			repositoriesTab.SuspendLayout();
			repositoriesLayout.SuspendLayout();
			repositoriesButtonPanel.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			buttonPanel.AutoSize = true;
			buttonPanel.ColumnCount = 3;
			buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			buttonPanel.Controls.Add(okButton, 2, 0);
			buttonPanel.Controls.Add(installFromFileButton, 1, 0);
			buttonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			buttonPanel.Location = new System.Drawing.Point(0, 282);
			buttonPanel.Margin = new System.Windows.Forms.Padding(0);
			buttonPanel.Name = "tableLayoutPanel1";
			buttonPanel.RowCount = 1;
			buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			buttonPanel.Size = new System.Drawing.Size(411, 30);
			buttonPanel.TabIndex = 0;
			// 
			// button1
			// 
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Location = new System.Drawing.Point(328, 3);
			okButton.Name = "button1";
			okButton.Size = new System.Drawing.Size(80, 24);
			okButton.TabIndex = 5;
			okButton.Text = "&OK";
			okButton.UseVisualStyleBackColor = true;
			// 
			// button2
			// 
			installFromFileButton.Location = new System.Drawing.Point(222, 3);
			installFromFileButton.Name = "button2";
			installFromFileButton.Size = new System.Drawing.Size(100, 24);
			installFromFileButton.TabIndex = 4;
			installFromFileButton.Text = "Install &file...";
			installFromFileButton.UseVisualStyleBackColor = true;
            installFromFileButton.Click += new EventHandler(this.OnInstallFromFileClick);
			// 
			// mainBox
			// 
			mainBox.ColumnCount = 1;
			mainBox.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			mainBox.Controls.Add(buttonPanel, 0, 1);
			mainBox.Controls.Add(tabControl, 0, 0);
			mainBox.Dock = System.Windows.Forms.DockStyle.Fill;
			mainBox.Location = new System.Drawing.Point(0, 0);
			mainBox.Name = "mainBox";
			mainBox.RowCount = 2;
			mainBox.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			mainBox.RowStyles.Add(new System.Windows.Forms.RowStyle());
			mainBox.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			mainBox.Size = new System.Drawing.Size(411, 312);
			mainBox.TabIndex = 0;
			// 
			// tabControl1
			// 
			tabControl.Controls.Add(installedTab);
			tabControl.Controls.Add(availableTab);
			tabControl.Controls.Add(repositoriesTab);
			tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			tabControl.Location = new System.Drawing.Point(3, 3);
			tabControl.Name = "tabControl1";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new System.Drawing.Size(405, 276);
			tabControl.TabIndex = 1;
            tabControl.SelectedIndexChanged += new EventHandler(this.OnTabSelectedIndexChanged);
			// 
			// tabPage1
			// 
			installedTab.Controls.Add(installedLayout);
			installedTab.Location = new System.Drawing.Point(4, 22);
			installedTab.Name = "tabPage1";
			installedTab.Size = new System.Drawing.Size(397, 250);
			installedTab.TabIndex = 0;
			installedTab.Text = "Installed";
			installedTab.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel2
			// 
			installedLayout.ColumnCount = 2;
			installedLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			installedLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 86F));
			installedLayout.Controls.Add(installedListView, 0, 0);
			installedLayout.Controls.Add(installedButtonPanel, 1, 0);
			installedLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			installedLayout.Location = new System.Drawing.Point(0, 0);
			installedLayout.Margin = new System.Windows.Forms.Padding(0);
			installedLayout.Name = "tableLayoutPanel2";
			installedLayout.RowCount = 1;
			installedLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			installedLayout.Size = new System.Drawing.Size(397, 250);
			installedLayout.TabIndex = 0;
			// 
			// listView1
			// 
			installedListView.CheckBoxes = true;
			installedListView.Dock = System.Windows.Forms.DockStyle.Fill;
			installedListView.Location = new System.Drawing.Point(3, 3);
			installedListView.MultiSelect = false;
			installedListView.Name = "listView1";
			installedListView.Size = new System.Drawing.Size(305, 244);
			installedListView.TabIndex = 0;
			installedListView.UseCompatibleStateImageBehavior = false;
			installedListView.View = System.Windows.Forms.View.Details;
            installedListView.SelectedIndexChanged += new EventHandler(this.OnInstalledSelectionChanged);
            installedListView.ItemCheck += new ItemCheckEventHandler(this.OnInstalledItemCheck);
			// 
			// flowLayoutPanel1
			// 
			installedButtonPanel.Controls.Add(uninstallButton);
			installedButtonPanel.Controls.Add(addinDescriptionLabel);
			installedButtonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			installedButtonPanel.Location = new System.Drawing.Point(311, 0);
			installedButtonPanel.Margin = new System.Windows.Forms.Padding(0);
			installedButtonPanel.Name = "flowLayoutPanel1";
			installedButtonPanel.Size = new System.Drawing.Size(86, 250);
			installedButtonPanel.TabIndex = 1;
			// 
			// button3
			// 
			uninstallButton.Location = new System.Drawing.Point(3, 3);
			uninstallButton.Name = "button3";
			uninstallButton.Size = new System.Drawing.Size(80, 24);
			uninstallButton.TabIndex = 3;
			uninstallButton.Text = "Uninstall";
			uninstallButton.UseVisualStyleBackColor = true;
            uninstallButton.Click += new EventHandler(this.OnUninstallClick);
			// 
			// tabPage2
			// 
			availableTab.Controls.Add(availableLayout);
			availableTab.Location = new System.Drawing.Point(4, 22);
			availableTab.Name = "tabPage2";
			availableTab.Size = new System.Drawing.Size(397, 250);
			availableTab.TabIndex = 1;
			availableTab.Text = "Available";
			availableTab.UseVisualStyleBackColor = true;
			// 
			// repositoriesBox
			// 
			availableLayout.ColumnCount = 2;
			availableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			availableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 86F));
			availableLayout.Controls.Add(availableListView, 0, 0);
			availableLayout.Controls.Add(availableButtonPanel, 1, 0);
			availableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			availableLayout.Location = new System.Drawing.Point(0, 0);
			availableLayout.Margin = new System.Windows.Forms.Padding(0);
			availableLayout.Name = "repositoriesBox";
			availableLayout.RowCount = 1;
			availableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			availableLayout.Size = new System.Drawing.Size(397, 250);
			availableLayout.TabIndex = 1;
			// 
			// listView1
			// 
			availableListView.Dock = System.Windows.Forms.DockStyle.Fill;
			availableListView.Location = new System.Drawing.Point(3, 3);
			availableListView.MultiSelect = false;
			availableListView.Name = "repoListView";
			availableListView.Size = new System.Drawing.Size(305, 244);
			availableListView.TabIndex = 0;
			availableListView.UseCompatibleStateImageBehavior = false;
			availableListView.View = System.Windows.Forms.View.Details;
            availableListView.SelectedIndexChanged += new EventHandler(this.OnAvailableSelectionChanged);
			// 
			// flowLayoutPanel1
			// 
			availableButtonPanel.Controls.Add(reloadButton);
			availableButtonPanel.Controls.Add(installButton);
			availableButtonPanel.Controls.Add(entryDescriptionLabel);
			availableButtonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			availableButtonPanel.Location = new System.Drawing.Point(311, 0);
			availableButtonPanel.Margin = new System.Windows.Forms.Padding(0);
			availableButtonPanel.Name = "flowLayoutPanel1";
			availableButtonPanel.Size = new System.Drawing.Size(86, 250);
			availableButtonPanel.TabIndex = 1;
			// 
			// button4
			// 
			reloadButton.Location = new System.Drawing.Point(3, 3);
			reloadButton.Name = "button4";
			reloadButton.Size = new System.Drawing.Size(80, 24);
			reloadButton.TabIndex = 1;
			reloadButton.Text = "Reload List";
			reloadButton.UseVisualStyleBackColor = true;
            reloadButton.Click += new EventHandler(this.OnReloadClick);
			// 
			// button5
			// 
			installButton.Location = new System.Drawing.Point(3, 33);
			installButton.Name = "button5";
			installButton.Size = new System.Drawing.Size(80, 24);
			installButton.TabIndex = 2;
			installButton.Text = "Install";
			installButton.UseVisualStyleBackColor = true;
            installButton.Click += new EventHandler(this.OnInstallClick);
			// 
			// label1
			// 
			entryDescriptionLabel.Location = new System.Drawing.Point(3, 60);
			entryDescriptionLabel.Name = "label1";
			entryDescriptionLabel.Size = new System.Drawing.Size(80, 300);
			entryDescriptionLabel.TabIndex = 2;
			entryDescriptionLabel.Text = "label1";
			// 
			// tabPage3
			// 
			repositoriesTab.Controls.Add(repositoriesLayout);
			repositoriesTab.Location = new System.Drawing.Point(4, 22);
			repositoriesTab.Name = "tabPage3";
			repositoriesTab.Size = new System.Drawing.Size(397, 250);
			repositoriesTab.TabIndex = 2;
			repositoriesTab.Text = "Repositories";
			repositoriesTab.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			repositoriesLayout.ColumnCount = 2;
			repositoriesLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			repositoriesLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 86F));
			repositoriesLayout.Controls.Add(repositoriesListView, 0, 0);
			repositoriesLayout.Controls.Add(repositoriesButtonPanel, 1, 0);
			repositoriesLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			repositoriesLayout.Location = new System.Drawing.Point(0, 0);
			repositoriesLayout.Margin = new System.Windows.Forms.Padding(0);
			repositoriesLayout.Name = "tableLayoutPanel1";
			repositoriesLayout.RowCount = 1;
			repositoriesLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			repositoriesLayout.Size = new System.Drawing.Size(397, 250);
			repositoriesLayout.TabIndex = 2;
			// 
			// listView1
			// 
			repositoriesListView.CheckBoxes = true;
			repositoriesListView.Dock = System.Windows.Forms.DockStyle.Fill;
			repositoriesListView.Location = new System.Drawing.Point(3, 3);
			repositoriesListView.MultiSelect = false;
			repositoriesListView.Name = "repositoryDatabaseListView";
			repositoriesListView.Size = new System.Drawing.Size(305, 244);
			repositoriesListView.TabIndex = 0;
			repositoriesListView.UseCompatibleStateImageBehavior = false;
			repositoriesListView.View = System.Windows.Forms.View.Details;
            repositoriesListView.SelectedIndexChanged += new EventHandler(this.OnRepositorySelectionChanged);
            repositoriesListView.ItemCheck += new ItemCheckEventHandler(this.OnRepositoryItemCheck);
			// 
			// flowLayoutPanel1
			// 
			repositoriesButtonPanel.Controls.Add(addRepositoryButton);
			repositoriesButtonPanel.Controls.Add(removeRepositoryButton);
			repositoriesButtonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			repositoriesButtonPanel.Location = new System.Drawing.Point(311, 0);
			repositoriesButtonPanel.Margin = new System.Windows.Forms.Padding(0);
			repositoriesButtonPanel.Name = "flowLayoutPanel1";
			repositoriesButtonPanel.Size = new System.Drawing.Size(86, 250);
			repositoriesButtonPanel.TabIndex = 1;
			// 
			// button4
			// 
			addRepositoryButton.Location = new System.Drawing.Point(3, 3);
			addRepositoryButton.Name = "button4";
			addRepositoryButton.Size = new System.Drawing.Size(80, 24);
			addRepositoryButton.TabIndex = 1;
			addRepositoryButton.Text = "Add...";
			addRepositoryButton.UseVisualStyleBackColor = true;
            addRepositoryButton.Click += new EventHandler(this.OnAddRepositoryClick);
			// 
			// clearWarningsButton
			// 
			removeRepositoryButton.Location = new System.Drawing.Point(3, 33);
			removeRepositoryButton.Name = "clearWarningsButton";
			removeRepositoryButton.Size = new System.Drawing.Size(80, 24);
			removeRepositoryButton.TabIndex = 3;
			removeRepositoryButton.Text = "Remove";
			removeRepositoryButton.UseVisualStyleBackColor = true;
            removeRepositoryButton.Click += new EventHandler(this.OnRemoveRepositoryClick);
			// 
			// label1
			// 
			addinDescriptionLabel.Location = new System.Drawing.Point(3, 30);
			addinDescriptionLabel.Name = "label1";
			addinDescriptionLabel.Size = new System.Drawing.Size(80, 300);
			addinDescriptionLabel.TabIndex = 4;
			addinDescriptionLabel.Text = "label1";
			// 
			// Debugger_Window
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(411, 312);
			Controls.Add(mainBox);
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			Name = "Debugger_Window";
            StartPosition = FormStartPosition.CenterParent;
			Text = "Add-in Manager";
			buttonPanel.ResumeLayout(false);
			mainBox.ResumeLayout(false);
			mainBox.PerformLayout();
			tabControl.ResumeLayout(false);
			installedTab.ResumeLayout(false);
			installedLayout.ResumeLayout(false);
			installedButtonPanel.ResumeLayout(false);
			availableTab.ResumeLayout(false);
			availableLayout.ResumeLayout(false);
			availableButtonPanel.ResumeLayout(false);
			repositoriesTab.ResumeLayout(false);
			repositoriesLayout.ResumeLayout(false);
			repositoriesButtonPanel.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
