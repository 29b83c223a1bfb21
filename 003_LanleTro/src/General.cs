/*
 * Compares and copies objects by serializing them to JSON with Json.NET, so both operate only on
 * the members the serializer writes.
 */
using System;
using Newtonsoft.Json;

namespace LanleTro
{
    public class General
    {
        /// <summary>
        /// IsSame 判斷兩物件是否一樣
        /// </summary>
        public static bool ObjectIsSame<T>(T obj1,T obj2)
        {
            string result1 = JsonConvert.SerializeObject(obj1);
            string result2 = JsonConvert.SerializeObject(obj2);
            return result1 == result2;
        }



        /// <summary>
        /// 複製資料
        /// </summary>
        public static T CopyData<T>(T obj)
        {
            try
            {
                string data = JsonConvert.SerializeObject(obj);
                return JsonConvert.DeserializeObject<T>(data);
            }
            catch (Exception)
            {
                // Any serialization or deserialization failure yields default(T), which is null
                // for reference types, instead of throwing.
                return default(T);
            }
        }
    }
}
