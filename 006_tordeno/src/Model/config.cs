using System.Collections.Generic;
using System.Linq;
using GarbeRel;
using tordeno.Common;

namespace tordeno.Model
{
    /// <summary>
    /// 配置(表config)：名称/值
    /// </summary>
    public class config : ModelBase
    {
        public int id { get; set; }

        public string name { get; set; }

        public string value { get; set; }

        /// <summary>
        /// 读取配置值：找不到该名称时Succeed为false、Data为null，结果本身不为null
        /// </summary>
        public static BaseReturnModel<string> GetValue(IEnumerable<config> configs, string name)
        {
            var row = configs == null ? null : configs.Where(e => e != null && e.name == name).FirstOrDefault();
            if (row == null)
            {
                return new BaseReturnModel<string>(false, "没有配置" + name, null);
            }
            return new BaseReturnModel<string>(true, string.Empty, row.value);
        }

        /// <summary>
        /// 写入配置值并保存到数据库，内存中的GlobalManage.configs同步更新
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="value">值</param>
        /// <param name="row">该名称已读出的行，可为null</param>
        public static void SetValue(string name, string value, config row = null)
        {
            // The row is found by name: a row of another name passed in is not overwritten, and a
            // name that has no row yet gets a new one.
            if (row == null || row.name != name)
            {
                row = GlobalManage.configs.Where(e => e != null && e.name == name).FirstOrDefault();
            }
            if (row == null)
            {
                // WriteConfig saves rows without adding them to the list, so the table is asked too.
                try
                {
                    row = TelvoVik.DataBase.CreateDbObject(GlobalManage.dbConnectString, GlobalManage.providerName)
                        .Query<config>("select * from config where name = @0", name).FirstOrDefault();
                }
                catch (System.Exception)
                {
                    row = null;
                }
                row = row ?? new config { name = name };
            }
            row.value = value;
            row.id = row.AddOrUpdate(row);
            if (!GlobalManage.configs.Contains(row))
            {
                GlobalManage.configs.Add(row);
            }
        }
    }

    /// <summary>
    /// 配置列表的读取方法
    /// </summary>
    public static class ConfigExtension
    {
        public static BaseReturnModel<string> GetValue(this IEnumerable<config> configs, string name)
        {
            return config.GetValue(configs, name);
        }
    }
}
