/*
 * Reads a one-time registration file of seven comma-separated values when the form loads, maps the
 * version in the fifth field to a database login, and stores the resulting wxsfcfg record through
 * ConfigBll when no record yet exists for the same server, instance and database. Only a fresh
 * insert triggers ReStartProcess, which kills and relaunches the helper process. The registration
 * file is deleted once the lookup and any insert succeed, and the form closes itself on every
 * path. GetProductName looks up a display name by key in an XML file beside the executable.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Diagnostics;

namespace WxdAutoReg
{
    public partial class FrmWxdAutoReg : Form
    {
        public FrmWxdAutoReg()
        {
            InitializeComponent();
        }

        private void FrmWxdAutoReg_Load(object sender, EventArgs e)
        {
            //配置文件
            GLog.WriteLog("启动注册");
            // The path is fixed at the root of drive C. A missing file is not an error: it ends
            // the run with a log entry.
            string strFile = "C:\\wxdreg.txt";
            if (!File.Exists(strFile))
            {
                GLog.WriteLog("注册文件不存在");
                this.Close();
                return;
            }
            //读取配置参数
            string strValue = string.Empty;
            // Encoding.Default decodes the text with the machine's default ANSI code page.
            using (StreamReader reader = new StreamReader(strFile, Encoding.Default))
            {
                strValue = reader.ReadToEnd();
            }
            if (string.IsNullOrWhiteSpace(strValue))
            {
                GLog.WriteLog("注册参数不存在");
                this.Close();
                return;
            }
            GLog.WriteLog("线下程序写入助手的自动化配置:" + strValue);
            // Expected order is host, port, database name, instance, version, then two more
            // fields. For example "host,1433,shopdb,inst,hbposv8,a,b" splits into 7 parts and
            // passes. A trailing comma or a comma inside a value changes the count and rejects the
            // file.
            string[] arrValue = strValue.Split(',');
            if (arrValue.Length != 7)
            {
                GLog.WriteLog("注册参数不匹配");
                this.Close();
                return;
            }

            #region  配置参数赋值
            // Shop credentials start empty, and only the database connection fields come from the
            // file. Fields 0–4 are trimmed, so spaces around commas are ignored.
            wxsfcfg model = new wxsfcfg();
            model.shop_user_id = "";
            model.shop_id = "";
            model.shop_pwd = "";
            model.db_ip = arrValue[0].Trim();
            model.db_port = arrValue[1].Trim();
            model.db_name = arrValue[2].Trim();
            model.db_inst = arrValue[3].Trim();
            // A version not listed, or an empty one, matches no case and is rejected here.
            switch (arrValue[4].Trim())
            {
                // Matching is exact and case-sensitive, so "hbposV8" would fall to default even
                // though "hbposv8" is listed. Several versions share one login: eShop5, EYBaby6
                // and four others all map to starishop.
                case "hbposev9":
                    model.db_uid = "hbv7";
                    model.db_pwd = "<db-password>";
                    break;
                case "hbposepro":
                    model.db_uid = "hbpospro";
                    model.db_pwd = "<db-password>";
                    break;
                case "issbakev10":
                    model.db_uid = "issbakev10";
                    model.db_pwd = "<db-password>";
                    break;
                case "estore10":
                    model.db_uid = "hbv7";
                    model.db_pwd = "<db-password>";
                    break;
                case "isszmbalv8":
                    model.db_uid = "isszmbalv8";
                    model.db_pwd = "<db-password>";
                    break;
                case "hbposv10":
                    model.db_uid = "hbposV10";
                    model.db_pwd = "<db-password>";
                    break;
                case "hbposv8":
                    model.db_uid = "hbposV8";
                    model.db_pwd = "<db-password>";
                    break;
                case "okbh10":
                    model.db_uid = "ok";
                    model.db_pwd = "<db-password>";
                    break;
                case "isszmv10":
                    model.db_uid = "isszmv10";
                    model.db_pwd = "<db-password>";
                    break;
                case "eShop5":
                    model.db_uid = "starishop";
                    model.db_pwd = "<db-password>";
                    break;
                case "EYBaby6":
                    model.db_uid = "starishop";
                    model.db_pwd = "<db-password>";
                    break;
                case "issyytv3":
                    model.db_uid = "issyytv3";
                    model.db_pwd = "<db-password>";
                    break;
                case "issabmyv7":
                    model.db_uid = "issabmyv7";
                    model.db_pwd = "<db-password>";
                    break;
                case "isszmbalv3":
                    model.db_uid = "isszmbalv3";
                    model.db_pwd = "<db-password>";
                    break;
                case "issrestv8":
                    model.db_uid = "isscy4";
                    model.db_pwd = "<db-password>";
                    break;
                case "issrestv6":
                    model.db_uid = "isscy4";
                    model.db_pwd = "<db-password>";
                    break;
                case "issplazav5":
                    model.db_uid = "iss";
                    model.db_pwd = "<db-password>";
                    break;
                case "isscymsbs3":
                    model.db_uid = "issfoodv6";
                    model.db_pwd = "<db-password>";
                    break;
                case "eShopXN6":
                    model.db_uid = "starishop";
                    model.db_pwd = "<db-password>";
                    break;
                case "sxebak11":
                    model.db_uid = "starishop";
                    model.db_pwd = "<db-password>";
                    break;
                case "ebeauty5.5":
                    model.db_uid = "starishop";
                    model.db_pwd = "<db-password>";
                    break;
                case "eWeight5":
                    model.db_uid = "starishop";
                    model.db_pwd = "<db-password>";
                    break;
                // An unknown version ends the run before anything is written, and the registration
                // file is left in place.
                default:
                    GLog.WriteLog("无匹配版本");
                    this.Close();
                    return;
            }
            // Only the password is passed through Common.DESEncrypt. The login name is stored as
            // given.
            model.db_pwd = Common.DESEncrypt(model.db_pwd);
            strValue = arrValue[4].Trim();
            // An empty version field has already been rejected by the switch above.
            if (string.IsNullOrWhiteSpace(strValue))
            {
                GLog.WriteLog("无匹配版本");
                this.Close();
                return;
            }
            // The version string is kept as the product type, not the login, so versions that
            // share a login stay distinguishable.
            model.evmetor_prod_type = strValue;
            // New records are written with active "0" and an auth code from
            // Common.CheckRandomCode(32).
            model.active = "0";
            model.auth_code = Common.CheckRandomCode(32);
            model.communicatetype = "";
            #endregion

            #region
            try
            {
                // An existing record is matched on ip, instance and database name only.
                // Registering the same database again with another port or version therefore
                // leaves the old row as it is and restarts nothing.
                DataTable dtCfg = ConfigBll.SelectCfg(model.db_ip, model.db_inst, model.db_name);
                if (dtCfg == null || dtCfg.Rows.Count <= 0)
                {
                    ConfigBll.InsertCfg(model);
                    GLog.WriteLog("注册信息写入微小店助手成功");
                    //启动助手
                    ReStartProcess();
                    // ReStartProcess logs and swallows its own failures, so this entry is written
                    // even when the helper could not be started.
                    GLog.WriteLog("重启微小店助手");
                }
            }
            catch (Exception ex)
            {
                // A failed lookup or insert returns before the delete below, so the file is kept
                // and the next launch retries.
                GLog.WriteLog("本地写配置信息异常:" + ex.Message);
                this.Close();
                return;
            }
            
            #endregion

            try
            {
                //删除注册文件
                FileInfo file = new FileInfo(strFile);
                // This is reached both after a fresh insert and when a matching record already
                // existed. A duplicate registration therefore uses up the file without changing
                // anything.
                file.Delete();
                GLog.WriteLog("删除注册文件");

            }
            catch (Exception ex)
            {
                GLog.WriteLog("删除注册文件异常:" + ex.Message);
            }

            this.Close();
        }

        /// <summary>
        /// 重启启动微小店助手
        /// </summary>
        public void ReStartProcess()
        {
            // The process name is matched by substring, so every process whose name contains the
            // text is killed, not only an exact match. Each Process object is disposed whether or
            // not it matched.
            foreach (var item in Process.GetProcesses())
            {
                if (item.ProcessName.Contains("WxdOfflineServer"))
                {
                    try
                    {
                        item.Kill();
                        // Waiting lets the old instance exit before a new one is started below. A
                        // failure to kill is logged, and the loop moves on to the next process.
                        item.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        GLog.WriteLog("关闭微小店助手进程异常:" + ex.Message);
                    }
                }
                item.Dispose();
            }

            try
            {
                string pathDir = ConfigBll.GetAppPath();
                // The executable is looked for under ConfigBll.GetAppPath(), not this program's
                // startup folder. If it is absent, the method returns silently after the old
                // instance has already been killed.
                string filePath = Path.Combine(pathDir, "WxdOfflineServer.exe");
                if (!File.Exists(filePath))
                {
                    return;
                }
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = pathDir,
                };
                // Process.Start can return null when no new process is created, hence the
                // null-conditional. The started process is not tracked afterwards.
                Process.Start(processStartInfo)?.Dispose();
            }
            catch (Exception ex)
            {
                GLog.WriteLog("启动微小店助手进程异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the name attribute of the first child of ConfigApp.xml, in the startup folder,
        /// whose key attribute equals key. Returns an empty string when the file is missing or no
        /// child matches.
        /// </summary>
        private string GetProductName(string key)
        {
            string strName = string.Empty;
            string strFile = Path.Combine(Application.StartupPath, "ConfigApp.xml");
            if (!File.Exists(strFile))
            {
                return strName;
            }
            var xApp = XElement.Load(strFile);
            if (xApp == null)
            {
                return strName;
            }
            var item = xApp.Elements().FirstOrDefault(x => x.Attribute("key").Value == key);
            if (item != null)
            {
                strName = item.Attribute("name").Value;
            }
            return strName;
        }
    }
}
