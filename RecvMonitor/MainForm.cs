/*
 * A Windows Forms monitor that opens a serial port to a measuring receiver and shows each received
 * reading twice: as a formatted table line on the first tab, and as the numbered raw text with a
 * time stamp on the second. The constructor picks a language mode from the current culture, fills
 * the port and device combo boxes, restores their saved selections from dataClass, and subscribes
 * to the port's receive event. The start/stop button toggles between MeasComOpen, which copies the
 * selections into dataClass, configures the port through GetComEquipInfo and queries one device
 * type before accepting it, and MeasComClose. Each receive event is passed to the UI thread
 * through Invoke and reaches ComRecv, which formats every available data slot and hands it to
 * AddMonitor. Closing the form closes the port and saves the selections and window bounds, and
 * Shift+Esc opens a language dialog whose choice is re-applied to all controls by ChangeLanguage.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;									// アセンブリ
using System.Diagnostics;								// Process用
using System.Drawing;
using QCClassLibrary;

namespace RecvMonitor {
  /// <summary>
  /// MainForm の概要の説明です。
  /// </summary>
  public class MainForm : System.Windows.Forms.Form {
    #region デリゲート
    /// <summary>
    /// Matches ComRecv, so the serial receive handler can hand the index and raw text to the UI
    /// thread through Control.Invoke.
    /// </summary>
    private delegate void ComMeasDelegate(int index, string mesData);
    #endregion

    #region 定義
    // *****************************************************************************
    // メンバ定義
    // *****************************************************************************
    private QCDataClass dataClass;					// データクラス
    /// <summary>
    /// The single port object for the form's lifetime; GetComEquipInfo reconfigures it before each
    /// open, and its IsOpen state alone decides whether the exec button starts or stops.
    /// </summary>
    private QCSerialPort qcMeasCom;                // 換算器のシリアルポート
    /// <summary>
    /// Created once in the constructor and reused for every Invoke from the receive handler.
    /// </summary>
    private ComMeasDelegate comMeasDel;			// 測定値受信用delegate
    /// <summary>
    /// Row number for the raw-data tab; AddMonitor adds one per displayed line and only the clear
    /// button resets it, so opening the port again continues the numbering.
    /// </summary>
    private int count;										// 測定回数
    #endregion

    #region コントロールおよび変数の宣言
    # region 変数の宣言
    /// <summary>
    /// Indexed by dataClass.LangMode: 0 Japanese, 1 English, 2 Chinese, 3 Korean, the same order
    /// used by the constructor and the language switch.
    /// </summary>
    private String[] stArrayStart = { "開始", "Start", "开始", "시작" };
    /// <summary>
    /// Same index order as stArrayStart; this label is shown while the port is open.
    /// </summary>
    private String[] stArrayStop = { "停止", "Stop", "停止", "정지" };
    #endregion

    #region コントロールの宣言
    private System.Windows.Forms.GroupBox gbxLotExec;
    private System.Windows.Forms.Button btnExit;
    private System.Windows.Forms.Button btnExec;
    private System.Windows.Forms.TabControl tabControlMonitor;
    private System.Windows.Forms.TabPage tabDisplay1;
    private System.Windows.Forms.TabPage tabDisplay2;
    private System.Windows.Forms.RichTextBox rtbxMessage;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label lblBattery;
    private System.Windows.Forms.Label lblCancel;
    private System.Windows.Forms.Label lblData;
    private System.Windows.Forms.Label lblID;
    /// <summary>
    /// Its Text is stored as ComPort_EQUNAME and becomes ComFormat.TypeName, which picks the port
    /// settings.
    /// </summary>
    private System.Windows.Forms.ComboBox cbxComRecver1;
    /// <summary>
    /// Its Text is stored as ComPort_NAME and becomes the port name on the next open.
    /// </summary>
    private System.Windows.Forms.ComboBox cbxComName1;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.RichTextBox rtbxMessage2;
    /// <summary>
    /// Checked by default; AddMonitor beeps only while it is checked.
    /// </summary>
    private System.Windows.Forms.CheckBox chkBeep;
    private System.Windows.Forms.Button btnClear;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button btnCopy;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components;
    #endregion
    #endregion

    #region プロパティ
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public MainForm() {
      // Has to exist before the culture branches below write LangMode and before setInitData reads
      // the saved port settings.
      dataClass = new QCDataClass("RecvMonitor");		// クラスインスタンス化

      // カルチャ取得
      String cultureName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;

      // カルチャをシステムにセットしてresx呼出しできるようにする
      if (cultureName.StartsWith("ja")) {
        // Example: culture "ja-JP" starts with "ja", giving mode 0 and leaving the UI culture as
        // it is.
        dataClass.LangMode = 0;
      } else if (cultureName.StartsWith("zh")) {
        dataClass.LangMode = 2;
      } else if (cultureName.StartsWith("ko")) {
        dataClass.LangMode = 3;
      } else {
        // Only this fallback forces the UI culture, to English, so resource lookups agree with
        // mode 1; for example "fr-FR" ends up here.
        System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("en");
        dataClass.LangMode = 1;
      }

      // Must run before setComName, setRecvEqu and setInitData because they fill and select the
      // controls created here; the lists are filled first so the restored Text can match an
      // existing item.
      InitializeComponent();

      // COMポート設定
      setComName();

      // 換算機と直線性表示方法の設定（コンボボックスの設定）
      setRecvEqu();

      // データ領域のデータをオブジェクトにセットする
      setInitData();

      // ComMeasMgrインスタンス化
      comMeasDel = new ComMeasDelegate(ComRecv);
      // Subscribed once here; the handler stays attached while the port is opened and closed
      // repeatedly.
      qcMeasCom = new QCSerialPort();
      qcMeasCom.RecvMesData += new QCSerialPort.RecvEventHandler(qcMeasCom_Recv);
    }
    #endregion

    #region デストラクタ
    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region コードジェネレートされたコード 
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.gbxLotExec = new System.Windows.Forms.GroupBox();
      this.btnExit = new System.Windows.Forms.Button();
      this.btnExec = new System.Windows.Forms.Button();
      this.tabControlMonitor = new System.Windows.Forms.TabControl();
      this.tabDisplay1 = new System.Windows.Forms.TabPage();
      this.rtbxMessage = new System.Windows.Forms.RichTextBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.lblBattery = new System.Windows.Forms.Label();
      this.lblCancel = new System.Windows.Forms.Label();
      this.lblData = new System.Windows.Forms.Label();
      this.lblID = new System.Windows.Forms.Label();
      this.tabDisplay2 = new System.Windows.Forms.TabPage();
      this.rtbxMessage2 = new System.Windows.Forms.RichTextBox();
      this.panel2 = new System.Windows.Forms.Panel();
      this.label3 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.cbxComRecver1 = new System.Windows.Forms.ComboBox();
      this.cbxComName1 = new System.Windows.Forms.ComboBox();
      this.chkBeep = new System.Windows.Forms.CheckBox();
      this.btnClear = new System.Windows.Forms.Button();
      this.btnCopy = new System.Windows.Forms.Button();
      this.tabControlMonitor.SuspendLayout();
      this.tabDisplay1.SuspendLayout();
      this.panel1.SuspendLayout();
      this.tabDisplay2.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // gbxLotExec
      // 
      resources.ApplyResources(this.gbxLotExec, "gbxLotExec");
      this.gbxLotExec.Name = "gbxLotExec";
      this.gbxLotExec.TabStop = false;
      // 
      // btnExit
      // 
      resources.ApplyResources(this.btnExit, "btnExit");
      this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnExit.Name = "btnExit";
      this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
      // 
      // btnExec
      // 
      resources.ApplyResources(this.btnExec, "btnExec");
      this.btnExec.Name = "btnExec";
      this.btnExec.Click += new System.EventHandler(this.btnExec_Click);
      // 
      // tabControlMonitor
      // 
      resources.ApplyResources(this.tabControlMonitor, "tabControlMonitor");
      this.tabControlMonitor.Controls.Add(this.tabDisplay1);
      this.tabControlMonitor.Controls.Add(this.tabDisplay2);
      this.tabControlMonitor.Name = "tabControlMonitor";
      this.tabControlMonitor.SelectedIndex = 0;
      // 
      // tabDisplay1
      // 
      resources.ApplyResources(this.tabDisplay1, "tabDisplay1");
      this.tabDisplay1.Controls.Add(this.rtbxMessage);
      this.tabDisplay1.Controls.Add(this.panel1);
      this.tabDisplay1.Name = "tabDisplay1";
      this.tabDisplay1.UseVisualStyleBackColor = true;
      // 
      // rtbxMessage
      // 
      resources.ApplyResources(this.rtbxMessage, "rtbxMessage");
      this.rtbxMessage.BackColor = System.Drawing.SystemColors.Info;
      this.rtbxMessage.Name = "rtbxMessage";
      this.rtbxMessage.TabStop = false;
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.lblBattery);
      this.panel1.Controls.Add(this.lblCancel);
      this.panel1.Controls.Add(this.lblData);
      this.panel1.Controls.Add(this.lblID);
      this.panel1.Name = "panel1";
      // 
      // lblBattery
      // 
      resources.ApplyResources(this.lblBattery, "lblBattery");
      this.lblBattery.BackColor = System.Drawing.Color.Gray;
      this.lblBattery.ForeColor = System.Drawing.Color.White;
      this.lblBattery.Name = "lblBattery";
      // 
      // lblCancel
      // 
      resources.ApplyResources(this.lblCancel, "lblCancel");
      this.lblCancel.BackColor = System.Drawing.Color.Gray;
      this.lblCancel.ForeColor = System.Drawing.Color.White;
      this.lblCancel.Name = "lblCancel";
      // 
      // lblData
      // 
      resources.ApplyResources(this.lblData, "lblData");
      this.lblData.BackColor = System.Drawing.Color.Gray;
      this.lblData.ForeColor = System.Drawing.Color.White;
      this.lblData.Name = "lblData";
      // 
      // lblID
      // 
      resources.ApplyResources(this.lblID, "lblID");
      this.lblID.BackColor = System.Drawing.Color.Gray;
      this.lblID.ForeColor = System.Drawing.Color.White;
      this.lblID.Name = "lblID";
      // 
      // tabDisplay2
      // 
      resources.ApplyResources(this.tabDisplay2, "tabDisplay2");
      this.tabDisplay2.Controls.Add(this.rtbxMessage2);
      this.tabDisplay2.Controls.Add(this.panel2);
      this.tabDisplay2.Name = "tabDisplay2";
      this.tabDisplay2.UseVisualStyleBackColor = true;
      // 
      // rtbxMessage2
      // 
      resources.ApplyResources(this.rtbxMessage2, "rtbxMessage2");
      this.rtbxMessage2.BackColor = System.Drawing.SystemColors.Info;
      this.rtbxMessage2.Name = "rtbxMessage2";
      this.rtbxMessage2.TabStop = false;
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.label3);
      this.panel2.Controls.Add(this.label1);
      this.panel2.Controls.Add(this.label2);
      this.panel2.Name = "panel2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.BackColor = System.Drawing.Color.Gray;
      this.label3.ForeColor = System.Drawing.Color.White;
      this.label3.Name = "label3";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.Color.Gray;
      this.label1.ForeColor = System.Drawing.Color.White;
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.BackColor = System.Drawing.Color.Gray;
      this.label2.ForeColor = System.Drawing.Color.White;
      this.label2.Name = "label2";
      // 
      // cbxComRecver1
      // 
      resources.ApplyResources(this.cbxComRecver1, "cbxComRecver1");
      this.cbxComRecver1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbxComRecver1.FormattingEnabled = true;
      this.cbxComRecver1.Name = "cbxComRecver1";
      this.cbxComRecver1.Tag = "0";
      // 
      // cbxComName1
      // 
      resources.ApplyResources(this.cbxComName1, "cbxComName1");
      this.cbxComName1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbxComName1.FormattingEnabled = true;
      this.cbxComName1.Name = "cbxComName1";
      this.cbxComName1.Tag = "0";
      // 
      // chkBeep
      // 
      resources.ApplyResources(this.chkBeep, "chkBeep");
      this.chkBeep.Checked = true;
      this.chkBeep.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkBeep.Name = "chkBeep";
      this.chkBeep.UseVisualStyleBackColor = true;
      // 
      // btnClear
      // 
      resources.ApplyResources(this.btnClear, "btnClear");
      this.btnClear.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnClear.Name = "btnClear";
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
      // 
      // btnCopy
      // 
      resources.ApplyResources(this.btnCopy, "btnCopy");
      this.btnCopy.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCopy.Name = "btnCopy";
      this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
      // 
      // MainForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Controls.Add(this.btnCopy);
      this.Controls.Add(this.btnClear);
      this.Controls.Add(this.chkBeep);
      this.Controls.Add(this.cbxComRecver1);
      this.Controls.Add(this.cbxComName1);
      this.Controls.Add(this.tabControlMonitor);
      this.Controls.Add(this.btnExec);
      this.Controls.Add(this.btnExit);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MainForm";
      this.Closed += new System.EventHandler(this.MainForm_Closed);
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
      this.tabControlMonitor.ResumeLayout(false);
      this.tabDisplay1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.tabDisplay2.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region メインエントリポイント
    /// <summary>
    /// アプリケーションのメイン エントリ ポイントです。
    /// </summary>
    [STAThread]
    static void Main() {
      // An exception that escapes the form's message loop is only written to the console, after
      // which Main returns and the process ends.
      try {
        Application.EnableVisualStyles();		    // Win XP スタイル表示を有効にする
        Application.DoEvents();						      // Windowsのメッセージを処理
        Application.Run(new MainForm());
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
      }
    }
    #endregion

    #region イベント処理メソッド
    /// <summary>
    /// 画面表示前イベント
    /// 位置復元などの処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_Load(object sender, EventArgs e) {
      // *****************************************************************************
      // 画面位置復元、バージョンを取得する
      // *****************************************************************************
      // アプリケーションディレクトリ内 のXML ファイルより、画面位置の設定値を取得する
      int dspx = dataClass.GetSystemDataInt("DSP_X", this.DesktopBounds.X);
      // Each key falls back to the form's current bounds value, so with nothing saved the designer
      // position is kept.
      int dspy = dataClass.GetSystemDataInt("DSP_Y", this.DesktopBounds.Y);
      int dspw = dataClass.GetSystemDataInt("DSP_W", this.DesktopBounds.Width);
      int dsph = dataClass.GetSystemDataInt("DSP_H", this.DesktopBounds.Height);

      // 画面の枠が外れないようにプライマリ画面解像度から幅、高さを引いた位置までとする
      int dspxval = Screen.PrimaryScreen.Bounds.Width - dspw;
      // Example: on a 1920x1080 screen with a saved size of 800x600, dspxval is 1120 and dspyval
      // is 480, so a saved X must lie between 1 and 1120.
      int dspyval = Screen.PrimaryScreen.Bounds.Height - dsph;

      // 画面の枠が見える位置にない場合、画面を中央に表示させる
      if ((dspx < 1 || dspxval < dspx) ||
        (dspy < 1 || dspyval < dspy)) {
        // Continuing the example, an out-of-range or zero X or Y gives position 560, 240, centring
        // with the saved size.
        dspx = dspxval / 2;
        // The Rectangle set next keeps the form's current width and height; the saved W and H only
        // feed the range check and this centring.
        dspy = dspyval / 2;
      }

      // 画面位置をセットする
      this.Bounds = new Rectangle(dspx, dspy, this.DesktopBounds.Width, this.DesktopBounds.Height);
    }

    /// <summary>
    /// フォームClosedイベント
    /// 終了処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_Closed(object sender, EventArgs e) {
      // Commポートクローズ
      MeasComClose();

      // データをデータ領域にセットする
      putInitData();

      // フォーム位置をXMLファイルに保存する
      // Runs after the port is closed and the combo selections are copied into dataClass, so the
      // next start restores both.
      dataClass.SetSystemDataInt("DSP_X", this.DesktopBounds.X);
      dataClass.SetSystemDataInt("DSP_Y", this.DesktopBounds.Y);
      dataClass.SetSystemDataInt("DSP_W", this.DesktopBounds.Width);
      dataClass.SetSystemDataInt("DSP_H", this.DesktopBounds.Height);
    }

    /// <summary>
    /// フォームのキー入力処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
      // Failures from the dialog or from creating a culture are logged to the console and the key
      // press is otherwise ignored.
      try {

        // Shiftキー＋ Esc キー押下 
        if (e.KeyCode == System.Windows.Forms.Keys.Escape && e.Shift) {
          // OSバージョン
          OperatingSystem os = Environment.OSVersion;
          // The dialog starts from the current mode so it can show the active language.
          LangSetForm langsetForm = new LangSetForm();
          langsetForm.LangMode = dataClass.LangMode;

          // Windows XP、それ以前のバージョンなら以降の処理を行わない
          if (os.Platform != PlatformID.Win32NT || os.Version.Major < 5) {
            // Platforms other than NT, or a major version below 5, return without showing the
            // dialog.
            return;
          } else {
            // WindowsVista以前のバージョンの場合
            if (os.Version.Major == 5) {
              // 言語切り替えフォームをWindowsVistaより前のバージョン用にする
              langsetForm.EnglishMode = true;
            }
            // 言語切り替えフォームでＯＫを押されたら
            DialogResult res = langsetForm.ShowDialog();
            // Only OK changes anything; any other result goes straight to Dispose.
            if (res == System.Windows.Forms.DialogResult.OK) {
              // The chosen value also indexes stArrayStart/Stop, so it has to stay within 0 to 3.
              dataClass.LangMode = langsetForm.LangMode;

              // 言語切り替え処理
              switch (dataClass.LangMode) {
              case 0:		// 日本語
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ja");
                break;

              case 1:		// 英語
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
                break;

              case 2:		// 中国語
                // Chinese uses the specific culture "zh-CN", while the other modes use neutral
                // cultures.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
                break;

              case 3:		// 韓国語
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ko");
                break;

              // A mode outside 0 to 3 returns without re-applying resources, though the new value
              // is already stored in dataClass.
              default:
                return;
              }

              // 言語切り替え
              ChangeLanguage(this, null, System.Threading.Thread.CurrentThread.CurrentUICulture);
              // ChangeLanguage re-applies btnExec's resource text, so while the port is open the
              // stop label is written back from stArrayStop in the new language.
              if (qcMeasCom.IsOpen) {
                btnExec.Text = stArrayStop[dataClass.LangMode];
              }
            }
            langsetForm.Dispose();
          }
        }
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// 言語を切り替えるメソッド
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="resources"></param>
    /// <param name="culture"></param>
    private void ChangeLanguage(Object obj, System.ComponentModel.ComponentResourceManager resources, System.Globalization.CultureInfo culture) {
      // A Form builds its own resource manager for its own type and applies "$this", then recurses
      // with that manager; controls and tool strip items look up resources by their Name. The
      // resources argument is not read for forms, which is why the top-level call can pass null.
      if (obj is Form) {
        Form frm = obj as Form;
        var rm = new System.ComponentModel.ComponentResourceManager(frm.GetType());
        rm.ApplyResources(frm, "$this", culture);
        // Owned forms and MDI children are Forms themselves, so each recursive call builds a
        // manager for its own type and ignores rm.
        foreach (Form f in frm.OwnedForms) {
          ChangeLanguage(f, rm, culture);
        }
        foreach (Form f in frm.MdiChildren) {
          ChangeLanguage(f, rm, culture);
        }
        foreach (Control c in frm.Controls) {
          ChangeLanguage(c, rm, culture);
        }
      } else if (obj is ToolStripItem) {
        ToolStripItem tsi = obj as ToolStripItem;
        // Drop-down items are reached recursively and use the same manager as the item that holds
        // them.
        resources.ApplyResources(tsi, tsi.Name, culture);
        if (tsi is ToolStripDropDownItem) {
          foreach (ToolStripItem i in (tsi as ToolStripDropDownItem).DropDownItems) {
            ChangeLanguage(i, resources, culture);
          }
        }
      } else if (obj is Control) {
        Control c = obj as Control;
        // Nested containers such as tab pages and panels reach their child labels through this
        // recursion.
        resources.ApplyResources(c, c.Name, culture);
        foreach (Control i in c.Controls) {
          ChangeLanguage(i, resources, culture);
        }
        if (c is ToolStrip) {
          foreach (ToolStripItem i in (c as ToolStrip).Items) {
            ChangeLanguage(i, resources, culture);
          }
        }
      }
    }

    /// <summary>
    /// 測定開始/停止処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnExec_Click(object sender, System.EventArgs e) {
      // If the open fails the label stays on the start text.
      if (qcMeasCom.IsOpen == false) {
        if (MeasComOpen()) {
          btnExec.Text = stArrayStop[dataClass.LangMode];
        }
      } else {
        // The start label is set even if closing failed, since MeasComClose only logs its
        // exceptions.
        MeasComClose();
        btnExec.Text = stArrayStart[dataClass.LangMode];
      }
    }

    /// <summary>
    /// 表示クリア処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnClear_Click(object sender, EventArgs e) {
      // Resets the counter so the raw-data tab numbering starts again at 1.
      count = 0;
      rtbxMessage.Clear();
      rtbxMessage2.Clear();
    }

    /// <summary>
    /// 結果クリップボードコピー処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCopy_Click(object sender, EventArgs e) {
      // データ
      string copyText = (tabControlMonitor.SelectedIndex == 0) ? rtbxMessage.Text : rtbxMessage2.Text;
      // Clipboard.SetText rejects null or empty text, so an empty tab copies nothing.
      if (string.IsNullOrEmpty(copyText)) {
        return;
      }
      Clipboard.SetText(copyText);
    }

    /// <summary>
    /// 終了ボタン押下処理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnExit_Click(object sender, System.EventArgs e) {
      // Close raises Closed, which closes the port and saves the settings.
      this.Close();
    }
    #endregion

    #region ユーザー定義メソッド

    /// <summary>
    /// COMポート設定
    /// </summary>
    private void setComName() {
      // The list ends up with 31 entries: an empty item at index 0, then COM1 to COM30.
      cbxComName1.Items.Clear();
      cbxComName1.Items.Add("");
      for (int i = 1; i <= 30; i++) {
        cbxComName1.Items.Add("COM" + i.ToString());
      }
    }

    /// <summary>
    /// 換算機と直線性表示方法の設定（コンボボックスの設定）
    /// </summary>
    private void setRecvEqu() {
      // The chosen string is passed unchanged to ComFormat.TypeName in GetComEquipInfo, so these
      // texts decide the port settings.
      cbxComRecver1.Items.Clear();
      cbxComRecver1.Items.Add("DR-200mini (V-Format)");
      cbxComRecver1.Items.Add("DR Series");
      cbxComRecver1.Items.Add("DR Series_19200bps");
      cbxComRecver1.Items.Add("DR Series_38400bps");
      cbxComRecver1.Items.Add("DR Series_57600bps");
      cbxComRecver1.Items.Add("DR Series_115200bps");
    }

    /// <summary>
    /// 画面にデータをセットする
    /// </summary>
    private void setInitData() {
      // Runs after both lists are filled, so the saved values can select existing entries.
      cbxComName1.Text = dataClass.ComPort_NAME;             // COMポート
      cbxComRecver1.Text = dataClass.ComPort_EQUNAME;        // 換算機
    }

    /// <summary>
    /// データクラスにデータをセットする
    /// </summary>
    private void putInitData() {
      // Called before every open and on close, so dataClass always holds the last visible
      // selections.
      dataClass.ComPort_NAME = cbxComName1.Text;             // COMポート
      dataClass.ComPort_EQUNAME = cbxComRecver1.Text;        // 換算機
    }

    /// <summary>
    /// 計測用換算機シリアルポートオープン
    /// </summary>
    /// <returns></returns>
    public bool MeasComOpen() {
      // Any exception closes the port, shows an error box with the exception text and returns
      // false.
      try {
        // シリアルポート クローズ
        MeasComClose();

        // 画面Dataの取得
        putInitData();

        // COM＆換算器情報取得
        if (!GetComEquipInfo()) {
          // GetComEquipInfo has already shown its own error box.
          return false;
        }

        // Stays true unless the ID query below gets no reply.
        bool idReplied = true;
        qcMeasCom.rcvLen = 0;
        qcMeasCom.Open();

        // Open may return without throwing and still leave the port closed; that case returns
        // false without a message.
        if (!qcMeasCom.IsOpen) {
          return false;
        }

        // 換算器を取得
        QCComFormat.MCType mcType = qcMeasCom.ComFormat.GetTypeID();

        // Only the device type tested here gets the query handshake; every other type returns true
        // straight after opening.
        if (mcType == QCComFormat.MCType.DR200mini) {
          // DR200(mini)のとき

          // DR200miniでは、送受信フォーマット変更(初期状態はV-Format)
          byte[] buff = new Byte[8];
          // Each command is four bytes, written as one unit with Write(buffer, 0, 4).
          byte[] Rel = { 35, 82, 69, 49 };		// Relative V-Format
          byte[] Abs = { 35, 82, 70, 49 };		// Absolute V-Format
          byte[] PM = { 35, 72, 80, 0 };		// PM(ポイント数)
          byte[] ID = { 35, 65, 71, 0xBB };		// ID(可変ビット+可変ＩＤ)
          byte[] Q_ID = { 35, 63, 73, 82 };		// ID?
          byte[] Q_Line = { 35, 63, 73, 73 };		// Line?

          // 初期アドレス
          Byte recvNo = (byte)qcMeasCom.ComFormat.IDRange.RecvNo;

          // データフォーマットを調べる
          qcMeasCom.Write(Q_Line, 0, 4);
          // Waits 100 ms and then reads up to 8 bytes; a reply whose first and fourth bytes differ
          // from the fixed values, or no reply at all, throws and ends in the error box.
          System.Threading.Thread.Sleep(100);
          if (qcMeasCom.BytesToRead > 0) {
            qcMeasCom.Read(buff, 0, 8);
            if (buff[0] != 0x24 || buff[3] != 0x0D) throw new Exception();
          } else {
            throw new Exception();
          }

          // アドレスを調べる
          qcMeasCom.Write(Q_ID, 0, 4);
          System.Threading.Thread.Sleep(100);

          if (qcMeasCom.BytesToRead > 0) {
            qcMeasCom.Read(buff, 0, 8);
            // A reply matching this fixed four-byte pattern throws; otherwise the rest of the
            // reply is drained 8 bytes at a time so it cannot trip the check below.
            if (buff[0] == 0x24 && buff[1] == 0x45 && buff[2] == 0x72 && buff[3] == 0x72) throw new Exception();
            while (qcMeasCom.BytesToRead > 0) qcMeasCom.Read(buff, 0, 8);
          } else {
            // Silence after the ID query leads to the two format commands being sent.
            idReplied = false;
          }

          // アドレスの変更
          if (recvNo > 1) {
            PM[3] = (byte)(recvNo % 7);
            ID[3] = (byte)(recvNo | 0x80);
          }

          // 調べるが、調べない
          if (mcType == QCComFormat.MCType.DR200mini && !idReplied) {
            // 相対(V-Format)
            qcMeasCom.Write(Rel, 0, 4);
            // A 10 ms gap separates the two four-byte commands.
            System.Threading.Thread.Sleep(10);
            // 絶対(V-Format)
            qcMeasCom.Write(Abs, 0, 4);
            System.Threading.Thread.Sleep(10);
          }

          // 間違った設定
          if (qcMeasCom.BytesToRead > 0) {
            // Any bytes waiting at this point count as a wrong setting: they are read, the port is
            // closed and false is returned without a message.
            qcMeasCom.Read(buff, 0, 8);
            qcMeasCom.Close();
            return false;
          }
        }
        return true;
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
        MeasComClose();
        // The texts come from dataClass by message number 39 and item number 10.
        MessageBox.Show(dataClass.getMsgCont(39) + "\n\n" + ex.Message, dataClass.getItemCont(10), MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
    }

    /// <summary>
    /// 計測用換算機シリアルポートクローズ
    /// </summary>
    public void MeasComClose() {
      // Does nothing when the port is already closed, and close errors are only logged, so callers
      // invoke it without checking state first.
      try {
        if (qcMeasCom.IsOpen == true) {
          qcMeasCom.Close();
        }
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// COM／換算器基本情報取得処理
    /// ボーレートなどの作成
    /// </summary>
    /// <returns></returns>
    public bool GetComEquipInfo() {
      try {
        qcMeasCom.Index = 0;

        // ComPort_NAME,ComPort_EQUNAMEより入力機器IFパラメータを取得する。
        qcMeasCom.PortName = dataClass.ComPort_NAME;
        // GetTypeID then maps this type name to the enum value that selects one case below.
        qcMeasCom.ComFormat.TypeName = dataClass.ComPort_EQUNAME;

        // Every case uses 8 data bits, no parity and one stop bit; only the baud rate and the
        // delimiter differ.
        switch (qcMeasCom.ComFormat.GetTypeID()) {
        case QCComFormat.MCType.DR200mini:
          qcMeasCom.BaudRate = 19200;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          // Unlike the other cases, this one sets the delimiter "NONE_16" rather than a line
          // ending.
          qcMeasCom.SetDelimiter("NONE_16");			// データ終端文字
          break;

        case QCComFormat.MCType.DR200mini_V:
          qcMeasCom.BaudRate = 19200;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR+LF");			// データ終端文字
          break;

        case QCComFormat.MCType.DR200:
        case QCComFormat.MCType.DR:
          qcMeasCom.BaudRate = 2400;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR+LF");			// データ終端文字
          break;

        case QCComFormat.MCType.DR_19200:
          qcMeasCom.BaudRate = 19200;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR+LF");			// データ終端文字
          break;

        case QCComFormat.MCType.DR_38400:
          qcMeasCom.BaudRate = 38400;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR+LF");			// データ終端文字
          break;

        case QCComFormat.MCType.DR_57600:
          qcMeasCom.BaudRate = 57600;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR+LF");			// データ終端文字
          break;

        case QCComFormat.MCType.DR_115200:
          qcMeasCom.BaudRate = 115200;				// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR+LF");			// データ終端文字
          break;

        case QCComFormat.MCType.UWR:
          qcMeasCom.BaudRate = 57600;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR");				// データ終端文字
          break;

        case QCComFormat.MCType.DR200mini_M:
          qcMeasCom.BaudRate = 19200;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR");				// データ終端文字
          break;

        case QCComFormat.MCType.MWR:
          qcMeasCom.BaudRate = 2400;					// ボーレート
          qcMeasCom.DataBits = 8;						// デジタルビット数
          qcMeasCom.SetParity("N");					// 連続性チェック
          qcMeasCom.SetStopBits("1");					// ストップビット値
          qcMeasCom.SetDelimiter("CR");				// データ終端文字
          break;

        // None leaves the earlier port settings in place and still returns true, so the open goes
        // ahead with only the port name set.
        case QCComFormat.MCType.None:
          break;
        }
        return true;
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
        // The texts come from dataClass by message number 79 and item number 10.
        MessageBox.Show(dataClass.getMsgCont(79) + "\n[" + ex.Message + "]", dataClass.getItemCont(10), MessageBoxButtons.OK, MessageBoxIcon.Error);
        return false;
      }
    }

    /// <summary>
    /// DR受信イベント
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="index">int: index==0 receive</param>
    /// <param name="mesData"></param>
    private void qcMeasCom_Recv(object sender, int index, string mesData) {
      try {
        // The raw text is logged before it is passed to the UI thread.
        System.Console.WriteLine(mesData);
        // Invoke blocks this caller until ComRecv finishes on the UI thread, including any battery
        // message box; if the form's handle is gone, the exception is caught and logged.
        this.Invoke(comMeasDel, new object[] { index, mesData });
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// DR受信ルーティン
    /// </summary>
    /// <param name="index"></param>
    /// <param name="mesData"></param>
    private void ComRecv(int index, string mesData) {

      // バッテリー残量確認
      if (qcMeasCom.ComFormat.Data[0].Battery) {
        // Only slot 0's battery flag is checked, once per event, and this modal box must be
        // dismissed before any line is shown.
        MessageBox.Show(dataClass.getMsgCont(52), dataClass.getItemCont(9), MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }

      // Each available slot among the MAX_DATA slots becomes one line, so one event can add
      // several lines and play the sound several times.
      try {
        // データ表示
        for (int i = 0; i < QCComFormat.MAX_DATA; i++) {
          if (qcMeasCom.ComFormat.Data[i].Available) {
            // Layout: the ID right-aligned in 2 characters, the value right-aligned in 11 using "
            // 0.0#####" (one to six decimals, so 1.5 shows as " 1.5"), then the cancel and battery
            // flags padded to 5.
            string tStr = string.Format("  {0, 2}", qcMeasCom.ComFormat.Data[i].ID) +
              string.Format("   {0,11: 0.0#####}", qcMeasCom.ComFormat.Data[i].Value) +
              "         " +
              qcMeasCom.ComFormat.Data[i].Cancel.ToString().PadRight(5) +
              "         " +
              qcMeasCom.ComFormat.Data[i].Battery.ToString().PadRight(5);
            // The flags are turned from True/False into ON/OFF with a replace over the whole line.
            tStr = tStr.Replace("True", "ON");
            tStr = tStr.Replace("False", "OFF");
            AddMonitor(tStr, mesData);

            // 受信ブザー音の出力
            string filePathOK = Application.StartupPath + "\\MesOK.wav";
            // The sound plays only if MesOK.wav sits next to the executable; SoundPlayer.Play is
            // asynchronous, so a later line starts it again.
            if (File.Exists(filePathOK)) {
              System.Media.SoundPlayer player = new System.Media.SoundPlayer(filePathOK);
              player.Play();
            }
          }
        }
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// 結果表示用テキスト追加
    /// </summary>
    /// <param name="text"></param>
    public void AddMonitor(String text, String rawData) {
      try {
        // 受信ビープ音
        if (chkBeep.Checked) {
          Console.Beep();
        }

        // The raw text is appended once for every call, so an event with two available slots
        // writes the same raw text twice with consecutive numbers.
        count += 1;
        rtbxMessage.AppendText(text + "\n");

        // 表示先頭行を調整
        rtbxMessage.SelectionStart = rtbxMessage.Text.Length;
        rtbxMessage.SelectionLength = 0;
        rtbxMessage.ScrollToCaret();
        // Example: count 7 gives "    7   " in front; CR and LF in the raw text are shown as [CR]
        // and [LF] so one reception stays on one row, followed by the time as HH:mm:ss:fff.
        String addText = string.Format("  {0, 3}   ", count) + rawData.Replace("\r", "[CR]").Replace("\n", "[LF]") + " " + DateTime.Now.ToString("  HH:mm:ss:fff") + "\n";
        rtbxMessage2.AppendText(addText);

        // 表示先頭行を調整
        rtbxMessage2.SelectionStart = rtbxMessage2.Text.Length;
        rtbxMessage2.SelectionLength = 0;
        rtbxMessage2.ScrollToCaret();
      } catch (Exception ex) {
        System.Console.WriteLine(ex.ToString());
      }
    }

    #endregion
  }
}
