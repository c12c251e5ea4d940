namespace SolraRia.Forms
{
    partial class ExportResult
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportResult));
            this.exportresultBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // exportresultBrowser1
            // 
            this.exportresultBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.exportresultBrowser1.Location = new System.Drawing.Point(0, 0);
            this.exportresultBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.exportresultBrowser1.Name = "exportresultBrowser1";
            this.exportresultBrowser1.Size = new System.Drawing.Size(596, 453);
            this.exportresultBrowser1.TabIndex = 0;
            // 
            // ExportResult
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 453);
            this.Controls.Add(this.exportresultBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(614, 505);
            this.MinimumSize = new System.Drawing.Size(614, 500);
            this.Name = "ExportResult";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Export Results";
            this.Load += new System.EventHandler(this.ExportResult_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser exportresultBrowser1;
    }
}
