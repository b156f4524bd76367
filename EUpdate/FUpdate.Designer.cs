namespace EUpdate
{
    partial class FUpdate
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progBar;
        private System.Windows.Forms.Timer timerUpdate;
        private System.Windows.Forms.Label lblDetail;
        private System.Windows.Forms.Label lblDetailCount;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FUpdate));
            this.progBar = new System.Windows.Forms.ProgressBar();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            this.lblDetail = new System.Windows.Forms.Label();
            this.lblDetailCount = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progBar
            // 
            this.progBar.Location = new System.Drawing.Point(10, 24);
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(370, 23);
            this.progBar.TabIndex = 1;
            // 
            // timerUpdate
            // 
            this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
            // 
            // lblDetail
            // 
            this.lblDetail.AutoSize = true;
            this.lblDetail.Location = new System.Drawing.Point(12, 9);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.Size = new System.Drawing.Size(106, 12);
            this.lblDetail.TabIndex = 2;
            this.lblDetail.Text = "ダウンロード中\u3000・・・\u3000";
            // 
            // lblDetailCount
            // 
            this.lblDetailCount.Location = new System.Drawing.Point(318, 9);
            this.lblDetailCount.Name = "lblDetailCount";
            this.lblDetailCount.Size = new System.Drawing.Size(62, 12);
            this.lblDetailCount.TabIndex = 3;
            this.lblDetailCount.Text = "999 / 999";
            this.lblDetailCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 57);
            this.ControlBox = false;
            this.Controls.Add(this.lblDetailCount);
            this.Controls.Add(this.lblDetail);
            this.Controls.Add(this.progBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "英単語8000 - アップデート";
            this.Load += new System.EventHandler(this.FUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
