/*
 * Reads and writes the account XML file under the user's ApplicationData folder, and parses two
 * other XML files into dictionaries with upper-cased keys. ReadAccounts creates the folder, and a
 * default empty file, when they are absent. It deserializes an Account array and admits each
 * account only if it is valid and its name and id are unused; any failure is logged and yields
 * null. WrightAccounts overwrites the file with the list in id order. ReadCustomEnv maps element
 * names to their text. ReadCustomMsg maps the first attribute's value to the element text when
 * that attribute is called "name".
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using SmartOtp.Accounts;

namespace SmartOtp.Utils
{

    // XMLデータ操作
    internal class XMLUtils
    {
        // アカウント情報の読み込み
        public AccountList ReadAccounts()
        {
            // Every step, including folder and file creation, is inside the try, so any exception
            // is logged and null is returned instead of being thrown.
            try
            {
                // パス＆ファイル名 生成
                string  filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Const.XML_ACCOUNT_PATH;
                if (!Directory.Exists(filepath))
                {// フォルダを生成する
                    Directory.CreateDirectory(filepath);
                }
                // XML_ACCOUNT_PATH ends with a backslash, so appending the file name gives the
                // full file path.
                filepath += Const.XML_ACCOUNT_FILE;

                // ファイルが存在しない場合、新規ファイルを作成する
                if (!File.Exists(filepath))
                {
                    // File.CreateText writes UTF-8 without a byte order mark, matching the
                    // encoding used to read and write the file.
                    StreamWriter writer = File.CreateText(filepath);
                    writer.WriteLine(Const.XML_ACCOUNT_DEF);
                    writer.Close();
                }

                // XML読み込み
                XmlSerializer xs =
                    new XmlSerializer(typeof(Account[]), new XmlRootAttribute(Const.XML_ACCOUNT_ROOT));
                // XmlSerializer fills each Account through its public read/write properties. A
                // missing Seed element leaves _seed null, and CheckAccountValidate then refuses
                // the account.
                Account[] accounts;
                using (StreamReader reader = new StreamReader(filepath, new System.Text.UTF8Encoding(false)))
                {
                    accounts = (Account[])xs.Deserialize(reader);
                }

                // チェック結果格納用アカウントリスト。
                AccountList accountsChecked = new AccountList();

                // 不正なデータ・重複したデータがある場合は例外とする。
                foreach (Account account in accounts)
                {
                    // Checks run in order: field validity, then the name, then the id. Because
                    // AccountList's dictionary is static, both Exists calls also see accounts put
                    // earlier in the process, not only those from this file.
                    if (CheckAccountValidate(account)
                        &&
                        !accountsChecked.Exists(account.AccountName)
                        &&
                        !accountsChecked.Exists(account.Id))
                    {
                        accountsChecked.Put(account);
                    }
                    else
                    {
                        // A single bad or duplicate account aborts the whole read. The catch below
                        // turns this into null, so no partial list is returned, although accounts
                        // put before the failure remain in the shared dictionary.
                        throw new Exception ( "Invalid Account. Id[" + account.Id  + "]  AccountName[" +  account.AccountName + "]");
                    }
                }

                return accountsChecked;
            }
            catch (Exception e)
            {
                // The error is logged at fatal level with the exception, and the caller only sees
                // null.
                Logger logger = Logger.GetLogger(typeof(XMLUtils));
                logger.Fatal("ReadAccounts() failed.", e);
                return null;
            }
        }

        // アカウント情報の妥当性チェック
        private bool CheckAccountValidate(Account acc)
        {
            // Rules for a stored account: an id of 0 or more, a non-blank name and a seed (via
            // ValidateInsert), and an interval of exactly 30 or 60.
            if (acc.Id < 0)
            {
                return false;
            }
            if (!acc.ValidateInsert())
            {
                return false;
            }
            if (acc.Interval != Const.INTERVAL_30 && acc.Interval != Const.INTERVAL_60)
            {
                return false;
            }
            return true;
        }

        // XMLデータの書込み
        public void WrightAccounts(AccountList accountList)
        {
            // Unlike ReadAccounts, this neither creates the folder nor catches exceptions, so a
            // failure propagates to the caller.
            string filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Const.XML_ACCOUNT_PATH + Const.XML_ACCOUNT_FILE;

            XmlSerializer xs = new XmlSerializer(typeof(Account[]), new XmlRootAttribute(Const.XML_ACCOUNT_ROOT));
            // append is false, so the file is truncated and replaced by the full list on every
            // write.
            StreamWriter writer = new StreamWriter(filepath, false, new System.Text.UTF8Encoding(false));
            // Sorting by id keeps the file order stable whatever the dictionary order is.
            xs.Serialize(writer, accountList.GetSortedList(Const.SORT_ID).ToArray());
            writer.Close();
        }

        // 環境値XMLから環境値を読み込み、
        // 要素名(大文字)と値のディクショナリで返す
        public Dictionary<string, string> ReadCustomEnv(String file)
        {
            string name = "";
            Dictionary<string, string> keyValDict = new Dictionary<string, string>();

            // Skipping comments and whitespace makes the node read right after a start tag its
            // text. Document conformance requires a single root element.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            using (XmlReader xr = XmlReader.Create(file,settings))
            {

                // Each node is examined once; the inner Read below consumes the text node, so the
                // loop does not see it again.
                while (xr.Read())
                {
                    // xml読み、ノード値を順次取得しDictionary<KEY,VALUE>で格納.
                    //  <name>XXX</name>
                
                    // 開始タグ読込時のみ<name></name>内の値取得.
                    if ( xr.NodeType == XmlNodeType.Element )
                    {
                        // 親ノード名取得.
                        name = xr.Name;
                    
                        // The root is matched ignoring case. Every other element, at any depth,
                        // becomes a key, and the node read right after it is taken as its text. A
                        // self-closing element has no text node, so its value is empty.
                        if (name.Equals(Const.XML_CUST_ENV_ROOT, 
                            StringComparison.CurrentCultureIgnoreCase))
                        {
                            // 親ノード<SmartOTPEnvParam></SmartOTPEnvParam>
                            // を読み飛ばす。
                            continue;
                        }
                        else
                        {
                            // 親ノードを読み飛ばし以下に格納数の値が格納される。
                            // <check_interval_time_adjust_mode>XXX</check_interval_time_adjust_mode>

                            // READ専用のメソッドを使用しているため、
                            // 1度目の読み込みは開始タグ "<XXX>"  <= タグ"XXX"を格納
                            // 2度目の読み込みは 値               <= 値"XXX"を格納
                            if (!xr.IsEmptyElement)
                            {
                                // After this Read, Value is the element's text; for an empty
                                // element the reader stays on the element and Value is "". Add
                                // throws if two elements share a name after upper-casing, such as
                                // <a> and <A>, and the exception leaves this method.
                                xr.Read();
                            }
                        
                            // 格納用ディクショナリに格納
                            keyValDict.Add(name.ToUpper(), xr.Value); 
                        }
                    }
                }
            }

            // Keys are upper-cased element names, so callers must look them up in upper case.
            return keyValDict;
        }

        // メッセージXMLから値を読み込み、
        // name属性値(大文字)と値のディクショナリで返す
        public Dictionary<string, string> ReadCustomMsg(String file)
        {
            string name = "";
            string keyNo = "";
            string val   = "";
            Dictionary<string, string> keyValDict = new Dictionary<string, string>();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            using (XmlReader xr = XmlReader.Create(file, settings))
            {

            
                // Only elements with attributes are used; the root element of a typical message
                // file has none and is passed over.
                while (xr.Read())
                {
                    // xml読み、ノード値を順次取得しDictionary<KEY,VALUE>で格納.
                    // <resources>
                    //  <string name="XXX">value</string>

                    // 属性を持つ要素を読込時のみ<string></string>タグ内の値を取得.
                    if (xr.NodeType == XmlNodeType.Element && xr.HasAttributes)
                    {
                        // 先頭の属性の名前と値を取得
                        xr.MoveToAttribute(0);
                        // The attribute name is lower-cased so that NAME and Name both match; the
                        // key is the attribute value upper-cased, so name="msg_ok" gives the key
                        // MSG_OK.
                        name = xr.Name.ToLower();
                        keyNo = xr.Value.ToUpper();
               
                        // 属性を持つ要素に移動.
                        xr.MoveToElement();
                        // 要素内のテキストを読込む.
                        if (!xr.IsEmptyElement)
                        {
                            // For an empty element the reader stays on the element, and its Value
                            // is "", so that entry gets an empty message.
                            xr.Read();  // XmlNodeType.Text
                        }

                        // 改行文字へ置換
                        val = xr.Value.Replace("\\r\\n", Environment.NewLine);
                    
                        // name属性の場合のみ格納する.
                        if (name.CompareTo(Const.XML_CUST_MSG_ATTR) == 0)
                        {
                            // val has had the literal four-character sequence backslash r
                            // backslash n replaced by the platform newline. Add throws on a key
                            // already present, which ends the whole read with an exception.
                            keyValDict.Add(keyNo, val);
                        }
                   }
                }
            }
 
            // Only elements whose first attribute is "name" appear; other attributed elements are
            // read but discarded.
            return keyValDict;
        }
    }
}
