/*
 * Reads and writes settings kept in XML files, in two independent ways. QCXMLClass reloads its
 * file on every call, finds an element by tag name whose direct parent has a given name, and reads
 * or replaces its text, saving at once. RSTranSetXml keeps a DataSet with one table of
 * TYPENAME/DATA rows, stored with an inline schema, where DATA is a '#'-delimited command string.
 * Its lookup and creation methods set a current row, which GetItem, GetString, Data and TypeName
 * then read or change. Create or Read must run first, since the table is only assigned there.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace QCClassLibrary
{
    public class QCXMLClass
    {
        /// <summary>
        /// The path must be set through XMLFileName before any call; while it is null or names a
        /// missing file, File.Exists returns false, so reads give "" and writes give false.
        /// </summary>
        private string stXMLFileName;

        /// <summary>
        /// Reused across calls but reloaded from the file each time, so changes made to the file by
        /// other code are seen on the next call.
        /// </summary>
        private XmlDocument doc;

        public QCXMLClass()
        {
            this.doc = new XmlDocument();
        }

        /// <summary>
        /// XMLファイル名をセットまたは取得します
        /// </summary>
        public string XMLFileName
        {
            set
            {
                if (this.stXMLFileName != value)
                {
                    this.stXMLFileName = value;
                }
            }
            get
            {
                return this.stXMLFileName;
            }
        }

        /// <summary>
        /// XMLファイルの特定位置の文字列を読み込みます 
        /// </summary>
        public string XmlStrRead(string NodeName, string TagName)
        {   //XMLファイルの特定位置の文字列を読み込みます             
            // Stays "" when the file is missing or no element matches, so an empty stored value
            // and a missing one look alike.
            string st = "";
            if (File.Exists(stXMLFileName))
            {
                // Load throws on malformed XML and nothing here catches it; XmlIntRead turns such
                // a failure into 0.
                doc.Load(this.stXMLFileName);
                // 要素「tagName」を持つ XmlElement のリスト、XmlNodeList を返します                
                XmlNodeList data = doc.GetElementsByTagName(TagName);
                // 要素数分
                for (int i = 0; i < data.Count; i++)
                {   //親ノードが指定されたものと同じだったら
                    // GetElementsByTagName searches the whole document, but only the direct
                    // parent's name is compared, so in <A><B><T/></B></A> NodeName "A" does not
                    // match T; the first match in document order wins.
                    if (data[i].ParentNode.Name == NodeName && data[i].Name == TagName)
                    {
                        st = data[i].InnerText;
                        break;
                    }
                }
            }
            return st;
        }

        public int XmlIntRead(string NodeName, string TagName)
        {   // XMLファイルの特定位置の数字を読み込みます
            int num = 0;
            // Convert.ToInt32("") throws FormatException, so a missing file, a missing element,
            // non-numeric text or an out-of-range number all come back as 0, the same as a stored
            // "0".
            try
            {
                num = Convert.ToInt32(XmlStrRead(NodeName, TagName));
            }
            catch
            {   // データの読み込みはできなかった
                num = 0;
            }
            return num;
        }
        /// <summary>
        /// XMLファイルの特定位置に文字列を書き込みます
        /// </summary>
        public bool XmlStrWrite(string NodeName, string TagName, string Value)
        {   //XMLファイルの特定位置に文字列を書き込みます   
            // Stays false only when the file is missing; each other path saves the file and sets
            // it to true.
            bool fl = false;
            if (File.Exists(stXMLFileName))
            {
                // Reloading discards any unsaved state in doc before the edit.
                doc.Load(this.stXMLFileName);
                // 指定ノード名の直接の親 XmlElement ノードから子 XmlNode ノードの XmlNodeList コレクションを返します
                XmlNodeList NodeData = doc.GetElementsByTagName(NodeName);
                //「NodeData」ノードがあったら
                if (NodeData.Count > 0)
                {   // 要素「TagName」を持つ XmlElement のリスト、XmlNodeList を返します                    
                    XmlNodeList dt = doc.GetElementsByTagName(TagName);
                    // 要素数分
                    for (int i = 0; i < dt.Count; i++)
                    {   //親ノードが指定されたものと同じだったら
                        if (dt[i].ParentNode.Name == NodeName && dt[i].Name == TagName)
                        {   //現在処理しているノード情報そのものを親ノードから削除します
                            XmlNode dNode = dt[i].ParentNode;
                            // The old element is removed and a new one appended, so the value
                            // moves to the last child position and loses any attributes or
                            // children; writing A=5 to <S><A>1</A><B>2</B></S> gives
                            // <S><B>2</B><A>5</A></S>.
                            dNode.RemoveChild(dt[i]);
                            //要素名（LTagとか）と大文字と小文字を区別する設定で要素ノードを作成します
                            XmlElement newLTag = doc.CreateElement(TagName);
                            //指定した文字列を新しい要素の内容にします
                            newLTag.InnerText = Value;
                            //とりあえず張り付ける　終了要素の直前に入り込む
                            dNode.AppendChild(newLTag);
                            //上に記述した通りに登録します
                            doc.Save(this.stXMLFileName);
                            //終了
                            fl = true;
                            // Only the first match in document order is replaced.
                            break;
                        }
                    }   //入力されたものがxmlになかったら　fl=false
                    // NodeName exists, but none of its direct children is TagName; the new element
                    // goes under the first NodeName element in document order.
                    if (!fl)
                    {   //　要素名（LTagとか）と大文字と小文字を区別する設定で要素ノードを作成します
                        XmlElement newLTag = doc.CreateElement(TagName);
                        // 指定した文字列を新しい要素の内容にします
                        newLTag.InnerText = Value;
                        // 指定ノードの子として追加します
                        NodeData[0].AppendChild(newLTag);
                        //上に記述した通りに登録します
                        doc.Save(this.stXMLFileName);
                        //終了
                        fl = true;
                    }
                }
                else
                {   //　要素名（LTagとか）と大文字と小文字を区別する設定で要素ノードを作成します
                    // No NodeName element exists; writing ("S","A","1") to <Root/> gives
                    // <Root><S><A>1</A></S></Root>.
                    XmlElement newLTag = doc.CreateElement(TagName);
                    //指定した文字列をノードの子に入り込んだ状態です
                    newLTag.InnerText = Value;
                    //ノードを作る
                    XmlElement newNode = doc.CreateElement(NodeName);
                    //ノードの内容を反映する（ノードの子まで反映される　）
                    newNode.AppendChild(newLTag);
                    //ファイルのノードを一番上まで登録する　（ルート要素まで）
                    doc.DocumentElement.AppendChild(newNode);
                    //更新する
                    doc.Save(this.stXMLFileName);
                    //終了
                    fl = true;
                }
            }
            return fl;
        }

        public bool XmlIntWrite(string NodeName, string TagName, int Value)
        {   //XMLファイルの特定位置に数字を書き込みます
            bool fl = false;
            // Any exception from loading or saving inside XmlStrWrite becomes a false result here.
            try
            {
                fl = XmlStrWrite(NodeName, TagName, Convert.ToString(Value));
            }
            catch
            {   //エラー処理
                fl = false;
            }
            return fl;
        }
    }

    //==========================================
    //RStranSetXMLクラス
    //==========================================
    public class RSTranSetXml
    {

        /// <summary>
        /// Also the key used to find the table again in Read after the DataSet is reset.
        /// </summary>
        private const string TABLE_NAME = "RSTranSet";           // テーブル名
        public const string  LIST_FILENAME = "T2_RSTranSet";     // 一覧ファイル名
        /// <summary>
        /// Default DATA for rows made by NewRow: "#CODE#value" pairs, where each value runs up to
        /// the next '#', and some values, such as CCON and MMW1, are empty.
        /// </summary>
        public const string INIT_DATA = "#CBPS#1#CLEN#8#CPAR#0#CSTP#1#FDTN#1#POL0#00#FSL0#00#FEL0#00#POL1#00#FSL1#00#FEL1#00#POL2#00#FSL2#00#FEL2#00#POL3#00#FSL3#00#FEL3#00#RVNO#1#TSLP#005#TCHR#200#CEFF#0#CCON##CDEL#0#IEFF#0#IDNO#00#IADD#0#IRAN#0#VEFF#0#VINT#0060#TRIG#0#ACKC#0#BUZC#0#MMW0##MMW1#" ;
        
        //変数宣言
        private QCDataClass dataClass;      // QCDataClassクラス
        /// <summary>
        /// Built once in the constructor and used by Create and Reread; Read and Write take the
        /// caller's path instead.
        /// </summary>
        private string fileName;            //解析条件ファイル名        
        private DataSet ds;                 //解析条件テーブルデータセット
        private DataTable dt;               //解析条件テーブル
        /// <summary>
        /// Shared cursor: GetData, PutData, Delete and NewRow replace it, and GetItem, GetString,
        /// Data and TypeName work on it.
        /// </summary>
        private DataRow curRow;             //現在行
        private StreamReader sr;            //ストリームリーダー
        private StreamWriter sw;            //ストリームライター
        /// <summary>
        /// Set by the TypeName and Data setters and by Delete; cleared only by Write.
        /// </summary>
        private bool isChanged;             //編集中フラグ
        private bool isAdded;               //追加行フラグ
        
        //==========================================
        //コンストラクタ
        //==========================================
        public RSTranSetXml(QCDataClass _dataClass)
        {
            dataClass = _dataClass;
            // With ComSetFolder "Conf", this gives "Conf\T2_RSTranSet.xml".
            fileName = dataClass.ComSetFolder + "\\" + LIST_FILENAME + ".xml";
            ds = new DataSet("QCPRORSTranSet");
        }

        //==========================================
        //インスタンス作成
        //==========================================
        public void Create()
        {
            try
            {
                // 同名のファイルが存在するかをチェック
                if (System.IO.File.Exists(fileName) )
                {
                    // Create overwrites the file: any saved rows are lost and replaced by an empty
                    // table.
                    System.IO.File.Delete(fileName);
                }

                // Tables.Add throws if the DataSet already holds a table with this name, so Create
                // cannot run twice without a Read in between, whose Reset clears the tables.
                dt = ds.Tables.Add(TABLE_NAME);
                dt.Columns.Add("TYPENAME", System.Type.GetType("System.String"));
                dt.Columns.Add("DATA", System.Type.GetType("System.String"));
                // Create writes to the fixed path in fileName. Write writes to the caller's path
                // and only appends when _append is true.
                sw = new StreamWriter(fileName, false);
                ds.WriteXml(sw, XmlWriteMode.WriteSchema);
                // The primary key is set only after writing, so the file schema carries no key;
                // Read sets the key again after each load.
                sw.Close();
                //ファイル名列を主キーにする                                          
                dt.PrimaryKey = new DataColumn[] { dt.Columns["TYPENAME"] } ;                                                                       
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        //==========================================
        //ファイル読み込み
        //==========================================
        public void Read(string _filename)
        {
            try
            {
                sr = new StreamReader(_filename);
                // The DataSet is reset before reading, so rows and tables from an earlier load or
                // from Create do not mix with the file contents.
                ds.Reset();
                // ReadSchema builds the table and its two columns from the schema stored in the
                // file by Write or Create.
                ds.ReadXml(sr, XmlReadMode.ReadSchema);
                dt = ds.Tables[TABLE_NAME];
                // Restores the key on TYPENAME that FindRow and PutData depend on for one row per
                // name.
                dt.PrimaryKey = new DataColumn[] {dt.Columns["TYPENAME"]};                
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        //==========================================
        //ファイル書き込み
        //==========================================
        public void Write(string _filename)
        {
            Write(_filename, false);
        }

        public void Write(string _filename, bool _append)
        {
            try
            {
                sw = new StreamWriter(_filename, _append);
                // WriteXml writes only current row versions, so rows marked by Delete are left out
                // of the file.
                ds.WriteXml(sw, XmlWriteMode.WriteSchema);
                // Only the flags are cleared; the row states in the DataTable are left as they
                // were.
                isChanged = false;
                isAdded = false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        //==========================================
        //ファイルを書き込んで、再読み込み
        //==========================================
        public void Reread()
        {
            Write(fileName); 
            // Read resets the DataSet and builds a new table, so curRow still refers to a row of
            // the discarded table; callers should look rows up again with FindRow or GetData.
            Read(fileName);
        }

        //==========================================
        //行を検索
        //==========================================
        public DataRow FindRow(string _typeName)
        {
            DataRow [] rows;
            // Single quotes are doubled for the filter syntax, so "A'B" becomes TYPENAME='A''B';
            // null concatenates as empty, giving TYPENAME=''. Select returns only current rows, so
            // deleted rows are not found.
            rows = dt.Select("TYPENAME='" + (_typeName == null ? null : _typeName.Replace("'", "''")) + "'");
            if (rows.Length == 0)
            {
                return null;
            }
            else
            {
                // The primary key allows at most one match.
                return rows[0];
            }
        }

        public bool GetData(string _typeName, ref string _data)
        {
            // curRow is replaced even when the lookup fails, so a failed GetData leaves no current
            // row and GetItem/GetString return their defaults; _data is untouched on false.
            curRow = FindRow(_typeName);
            if (curRow == null)
            {
                return false;
            }
            else
            {
                _data = Data;
                return true;
            }
        }

        public bool PutData(string _typeName, string _data)
        {
            bool isNewRow = false;
            // A new row is detached with empty fields rather than INIT_DATA, and it is filled
            // before Rows.Add, so the key check sees its TYPENAME.
            curRow = FindRow(_typeName);
            if (curRow == null)
            {
                isNewRow = true;
                curRow = dt.NewRow();
                TypeName = _typeName;
            }
            Data = _data;
            if (isNewRow)
            {
                dt.Rows.Add(curRow);
            }
            // Always true; an invalid or duplicate name surfaces as an exception from Rows.Add
            // rather than as false.
            return true;
        }

        public string GetItem(string _command, string _default)
        {
            if (curRow == null)
            {
                return _default;
            }

            // The appended '#' lets the last item end with a delimiter: for "...#MMW1#", p1 lands
            // just after the command and "" is returned instead of the default.
            string data = Data + "#";
            // _command must include both '#', and the first occurrence counts. With
            // "#CBPS#1#CLEN#8...", p0 goes from 0 to 6, p1 is 7, and the result is "1".
            int p0 = data.IndexOf(_command);
            if (p0 < 0)
            {
                return _default;
            }

            p0 = p0 + _command.Length;
            int p1 = data.IndexOf("#", p0);
            if (p1 < 0)
            {
                return _default;
            }

            return data.Substring(p0, p1 - p0);
        }


        /// <summary>
        /// コマンド文字列より１項目の文字列を取得する
        /// </summary>
        /// <param name="_command">コマンド名</param>
        /// <param name="_default">既定値</param>
        /// <returns>取得項目文字列</returns>
        public string GetString(string _command, string _default)
        {
            if (curRow == null)
            {
                return _default;
            }
            //　コマンドごとの設定項目を文字列として取得します。
            string val = GetItem(_command, "");

            //　取得した文字列をテーブルコンバータにかけて文字列で返します。
            switch (_command)
            {
                // Only the codes listed below are converted; others such as "#CLEN#", "#CSTP#",
                // "#RVNO#", "#TCHR#" or "#TRIG#" fall to the default and return _default even when
                // present.
                case "#POL0#":                  //ポート
                case "#POL1#":
                case "#POL2#":
                case "#POL3#":
                case "#FSL0#":                  //先頭文字削除数
                case "#FSL1#":
                case "#FSL2#":
                case "#FSL3#":
                case "#FEL0#":                  //終端文字削除数
                case "#FEL1#":
                case "#FEL2#":
                case "#FEL3#":
                case "#TSLP#":                  //解析時間
                case "#IDNO#":                  //項目番号
                case "#VINT#":                  //間隔
                    return ValueToString(val);
                case "#CBPS#":                  //通信条件＿通信速度
                    // With INIT_DATA, "#CBPS#1" gives "2400".
                    return BaudRateToString(val);
                case "#CPAR#":                  //通信条件＿パリティ
                    return ParityToString(val);
                case "#CDEL#":                  //デリミタ
                    return DelimiterToString(val);
                case "#IADD#":                  //付加文字
                    // With INIT_DATA, FDTN is 1, so this returns "-" whatever IADD holds.
                    return AdditionToString(val);
                case "#IRAN#":                  //数値
                    return NumericToString(val);
                case "#CEFF#":                  //取り込み有効
                    return EnabledToString(val);
                case "#IEFF#":                  //状態記録
                    return EnabledToString(val);
                case "#VEFF#":                  //取込値記録
                    return EnabledToString(val);
                default:
                    return _default;
            }
        }

        public void Delete(string _typeName)
        {
            curRow = FindRow(_typeName);
            if (curRow == null)
            {
                return;
            }
            // The row is only marked deleted and stays in Rows until the file is rewritten and
            // reread. curRow still points at it, and reading its fields through Data then throws
            // DeletedRowInaccessibleException.
            curRow.Delete();
            isChanged = true;
            isAdded = false;
        }


        public DataRow NewRow()
        {
            // Detached until AddRow. TYPENAME is still DBNull, and the key column does not allow
            // nulls, so TypeName must be set before AddRow.
            curRow = dt.NewRow();
            curRow["DATA"] = INIT_DATA;
            isAdded = true;
            return curRow;
        }

        public void AddRow()
        {
            // Adds whatever curRow is now, so no method that replaces curRow may run between
            // NewRow and AddRow; a TYPENAME already present throws ConstraintException.
            dt.Rows.Add(curRow);
            isAdded = false;
        }


        public void CancelAdd()
        {
            // Only clears the flag; the detached row is never added, and curRow keeps pointing at
            // it until the next lookup.
            isAdded = false;
        }

        public string ValueToString(string data)
        {
            return ConvLibrary.QCToInt32(data).ToString();
        }

        public string BaudRateToString(string data)
        {
            // Codes "0" to "4" map to speeds, and any other text, including "", gives "".
            switch (data)
            {
                case "0":  // 1200
                    return "1200";

                case "1":
                    return "2400"; 

                case "2":
                    return "4800"; 

                case "3":
                    return "9600"; 

                case "4":
                    return "19200";

                default: 
                    return ""; 
            }

        }

        public string ParityToString(string data)
        {
            switch (data)
            {
                case "0":
                    return "なし";
                case "1":
                    return "あり";
                default:
                    return "";
            }
        }


        public string DelimiterToString(string data)
        {
            switch (data)
            {
                case "0" :
                    return "なし";
                
                case "1" :
                    return "CR";

                case "2" :
                    return "CR+LF";

                case "3" :
                    return "LF";

                default:
                    return "";
            }
        }


        public string AdditionToString(string data)
        {
            int fn;
            // Reads FDTN from the current row, not from data, and int.Parse throws FormatException
            // when that item is missing or not numeric.
            fn = int.Parse(GetItem("#FDTN#", ""));
            // One FDTN or fewer means the addition setting does not apply, so "-" is shown.
            if (fn <= 1)
            {
                return "-";
            }

            switch (data)
            {
                case "0" :
                    return "有";

                case "1":
                    return "無";

                default: 
                    return "";
            }
        }


        public string NumericToString(string data)
        {
            switch (data)
            {
                case "0": 
                    return "正数値"; 
                
                case "1": 
                    return "小数点以下";
                
                default:
                    return "";
            }
        }

        /// <summary>
        /// Shared by the CEFF, IEFF and VEFF codes in GetString.
        /// </summary>
        public string EnabledToString(string data)
        {
            switch (data)
            {
                case "0":
                    return "無効";
                case "1":
                    return "有効";
                default:
                    return "";
            }
        }
        //==========================================
        //プロパティ
        //==========================================
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public DataSet Ds
        {
            get
            {
                return ds;
            }
        }

        public DataTable Table
        {
            get 
            {
                return dt;
            }
         }

        public DataRowCollection Rows
        {
            get
            {
                // Null until Create or Read has assigned the table.
                if (dt == null)
                {
                    return null;
                }
                else
                {
                    return dt.Rows;
                }
            }
        }

        public DataRow Row
        {
            get 
            {
                return curRow; 
            }
            // Lets a caller pick any row, for example one taken from Rows, for Data, TypeName and
            // GetItem to act on.
            set 
            { 
                curRow = value; 
            }
        }


        public string TypeName
        {
            get
            {
                if (curRow == null)
                {
                    return "";
                }
                else
                {
                    return curRow["TYPENAME"].ToString();
                }
            }
            set
            {
                // The setter uses curRow without a null check, so a current row must exist.
                // DBNull.ToString() is "", so setting "" on a fresh row leaves TYPENAME as DBNull.
                if (curRow["TYPENAME"].ToString() != value)
                {
                    curRow["TYPENAME"] = value;
                    isChanged = true;
                }
            }
        }

        public string Data
        {
            get
            {
                if (curRow == null)
                {
                    return "";
                }
                else
                {
                    return curRow["DATA"].ToString();
                }
            }
            set
            {
                // isChanged is raised only when the text really differs; writing the same value
                // again leaves the flag as it was.
                if (curRow["DATA"].ToString() != value)
                {
                    curRow["DATA"] = value;
                    isChanged = true;
                }
            }
        }

        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
        }

        public bool IsAdded
        {
            get
            {
                return isAdded;
            }
        }
    }
}
