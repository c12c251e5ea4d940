namespace SolraRia.Forms
{
    partial class Setting
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.proxylist = new System.Windows.Forms.TextBox();
            this.save = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Location = new System.Drawing.Point(12, 9);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(360, 20);
            this.label.TabIndex = 0;
            this.label.Text = "Proxy list (host:port, one a line):";
            // 
            // proxylist
            // 
            this.proxylist.AcceptsReturn = true;
            this.proxylist.Location = new System.Drawing.Point(12, 32);
            this.proxylist.Multiline = true;
            this.proxylist.Name = "proxylist";
            this.proxylist.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.proxylist.Size = new System.Drawing.Size(360, 180);
            this.proxylist.TabIndex = 1;
            // 
            // save
            // 
            this.save.Location = new System.Drawing.Point(297, 220);
            this.save.Name = "save";
            this.save.Size = new System.Drawing.Size(75, 27);
            this.save.TabIndex = 2;
            this.save.Text = "Save";
            this.save.Click += new System.EventHandler(this.save_Click);
            // 
            // Setting
            // 
            this.ClientSize = new System.Drawing.Size(384, 259);
            this.Controls.Add(this.label);
            this.Controls.Add(this.proxylist);
            this.Controls.Add(this.save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Setting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label;
        private System.Windows.Forms.TextBox proxylist;
        private System.Windows.Forms.Button save;
    }
}
