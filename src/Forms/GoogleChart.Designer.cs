namespace SolraRia.Forms
{
    partial class GoogleChart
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
            System.Windows.Forms.Button close;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GoogleChart));
            this.GoogleChartBrowser1 = new System.Windows.Forms.WebBrowser();
            close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // close
            // 
            close.AllowDrop = true;
            close.BackColor = System.Drawing.Color.Transparent;
            close.Cursor = System.Windows.Forms.Cursors.Hand;
            close.FlatAppearance.BorderSize = 0;
            close.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            close.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            close.ForeColor = System.Drawing.Color.Transparent;
            close.Image = ((System.Drawing.Image)(resources.GetObject("close.Image")));
            close.Location = new System.Drawing.Point(536, 626);
            close.Name = "close";
            close.Size = new System.Drawing.Size(160, 44);
            close.TabIndex = 1;
            close.TabStop = false;
            close.UseVisualStyleBackColor = false;
            close.Click += new System.EventHandler(this.close_Click);
            // 
            // GoogleChartBrowser1
            // 
            this.GoogleChartBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GoogleChartBrowser1.Location = new System.Drawing.Point(0, 0);
            this.GoogleChartBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.GoogleChartBrowser1.Name = "GoogleChartBrowser1";
            this.GoogleChartBrowser1.Size = new System.Drawing.Size(1251, 682);
            this.GoogleChartBrowser1.TabIndex = 0;
            this.GoogleChartBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.GoogleChartBrowser1_DocumentCompleted);
            // 
            // GoogleChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1251, 682);
            this.Controls.Add(close);
            this.Controls.Add(this.GoogleChartBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(1269, 729);
            this.Name = "GoogleChart";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Google  Chart";
            this.Load += new System.EventHandler(this.GoogleChart_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser GoogleChartBrowser1;
    }
}
