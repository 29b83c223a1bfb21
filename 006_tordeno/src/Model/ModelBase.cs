using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using GarbeRel;
using PetaPoco;
using TelvoVik;
using tordeno.Common;

namespace tordeno.Model
{
    /// <summary>
    /// 属性变更通知的基类；数据表实体经它保存到本地数据库
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已变更，不传名称时取调用它的属性名
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 添加或修改：主键为空时插入新行，主键有值时修改该行，表中还没有这一主键的行时按此主键插入
        /// </summary>
        /// <param name="model">实体</param>
        /// <param name="tableName">表名，默认为类名</param>
        /// <param name="primaryKey">主键，默认为id</param>
        /// <param name="db"></param>
        /// <returns>该行的主键值，失败时为0</returns>
        public int AddOrUpdate<T>(T model, string tableName = null, string primaryKey = "id", Database db = null)
        {
            tableName = string.IsNullOrEmpty(tableName) ? typeof(T).Name : tableName;
            int key = GetKey(model, primaryKey);
            if (key > 0)
            {
                // Update reports success only when exactly one row changed, so a key that no row
                // holds yet (push_streams rows arrive with the server's ids) is inserted as given.
                if (DataBase.Update(model, tableName, primaryKey, GlobalManage.dbConnectString, GlobalManage.providerName, db).Succeed)
                {
                    return key;
                }
                return DataBase.Insert(model, tableName, primaryKey, false, GlobalManage.dbConnectString, GlobalManage.providerName, db).Succeed ? key : 0;
            }
            var result = DataBase.Insert(model, tableName, primaryKey, true, GlobalManage.dbConnectString, GlobalManage.providerName, db);
            return result.Succeed ? result.Data.ToInt(0) : 0;
        }

        /// <summary>
        /// 主键id是否为空(未保存)
        /// </summary>
        public bool IdIsEmpty<T>(T model)
        {
            return GetKey(model, "id") <= 0;
        }

        private static int GetKey(object model, string primaryKey)
        {
            if (model == null)
            {
                return 0;
            }
            var property = model.GetType().GetProperty(primaryKey, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null ? property.GetValue(model, null).ToInt(0) : 0;
        }
    }
}
