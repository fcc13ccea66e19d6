/*
 * Holds one settings row as thirteen string properties, one for each column that ConfigBll reads
 * and writes.
 */
namespace WxdAutoReg
{
    /// <summary>
    /// 助手配置 wxsfcfg
    /// </summary>
    public class wxsfcfg
    {
        /// <summary>
        /// ConfigBll finds these properties by their exact names, so renaming one breaks every
        /// insert.
        /// </summary>
        public string shop_user_id { get; set; }
        public string shop_id { get; set; }
        public string shop_pwd { get; set; }
        public string db_ip { get; set; }
        public string db_port { get; set; }
        public string db_name { get; set; }
        public string db_inst { get; set; }
        public string db_uid { get; set; }
        public string db_pwd { get; set; }
        public string evmetor_prod_type { get; set; }
        public string active { get; set; }
        public string auth_code { get; set; }
        public string communicatetype { get; set; }
    }
}
