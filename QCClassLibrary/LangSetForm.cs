/*
 * A fixed-size dialog for choosing one of four languages. OK and Cancel close it with their
 * DialogResult through AcceptButton and CancelButton. The rbtLang array, built after
 * InitializeComponent, maps each radio button to the language number read and written by LangMode.
 * EnglishMode relabels the non-English choices in Latin letters.
 */
using System;
using System.Windows.Forms;

namespace QCClassLibrary
{
    //==========================================
    //言語切り替えフォーム
    //==========================================
    public class LangSetForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.RadioButton rbtJapanese;
        private System.Windows.Forms.RadioButton rbtEnglish;
        private System.Windows.Forms.RadioButton rbtChinese;
        private System.Windows.Forms.RadioButton rbtKorean;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// The position in this array is the language number, so its order must match the numbering
        /// in the LangMode summary.
        /// </summary>
        private System.Windows.Forms.RadioButton[] rbtLang;     // 言語モードの順

        public LangSetForm()
        {
            InitializeComponent();
            // Built after InitializeComponent because the button fields are null until it runs.
            rbtLang = new RadioButton[] { rbtJapanese, rbtEnglish, rbtChinese, rbtKorean };
        }

        private void InitializeComponent()
        {
            this.rbtJapanese = new System.Windows.Forms.RadioButton();
            this.rbtEnglish = new System.Windows.Forms.RadioButton();
            this.rbtChinese = new System.Windows.Forms.RadioButton();
            this.rbtKorean = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rbtJapanese
            // 
            this.rbtJapanese.Location = new System.Drawing.Point(20, 12);
            this.rbtJapanese.Name = "rbtJapanese";
            this.rbtJapanese.Size = new System.Drawing.Size(160, 24);
            this.rbtJapanese.TabIndex = 0;
            this.rbtJapanese.Text = "日本語";
            // 
            // rbtEnglish
            // 
            this.rbtEnglish.Location = new System.Drawing.Point(20, 40);
            this.rbtEnglish.Name = "rbtEnglish";
            this.rbtEnglish.Size = new System.Drawing.Size(160, 24);
            this.rbtEnglish.TabIndex = 1;
            this.rbtEnglish.Text = "English";
            // 
            // rbtChinese
            // 
            this.rbtChinese.Location = new System.Drawing.Point(20, 68);
            this.rbtChinese.Name = "rbtChinese";
            this.rbtChinese.Size = new System.Drawing.Size(160, 24);
            this.rbtChinese.TabIndex = 2;
            this.rbtChinese.Text = "中文";
            // 
            // rbtKorean
            // 
            this.rbtKorean.Location = new System.Drawing.Point(20, 96);
            this.rbtKorean.Name = "rbtKorean";
            this.rbtKorean.Size = new System.Drawing.Size(160, 24);
            this.rbtKorean.TabIndex = 3;
            this.rbtKorean.Text = "한국어";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(20, 132);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(105, 132);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // LangSetForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(200, 170);
            this.Controls.Add(this.rbtJapanese);
            this.Controls.Add(this.rbtEnglish);
            this.Controls.Add(this.rbtChinese);
            this.Controls.Add(this.rbtKorean);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LangSetForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Language";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 言語モード（0:日本語、1:英語、2:中国語、3:韓国語）
        /// </summary>
        public int LangMode
        {
            get
            {
                // Gives -1 when no button is checked, for example when LangMode was never set and
                // nothing was clicked.
                return Array.FindIndex(rbtLang, r => r.Checked);
            }
            set
            {
                // A value outside 0–3 throws IndexOutOfRangeException. Checking one button clears
                // the others because they share the form as their container.
                rbtLang[value].Checked = true;
            }
        }

        /// <summary>
        /// Windows Vistaより前のOS用（東アジアのフォントがないため英語で表示します）
        /// </summary>
        public bool EnglishMode
        {
            set
            {
                // False changes nothing, and there is no path back to the native labels.
                if (value)
                {
                    rbtJapanese.Text = "Japanese";
                    rbtChinese.Text = "Chinese";
                    rbtKorean.Text = "Korean";
                }
            }
        }
    }
}
