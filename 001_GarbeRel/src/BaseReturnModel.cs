/*
 * Result objects that carry a success flag and a message, with one, two or three typed data
 * values. The three-value form extends the two-value form, so every variant can be passed where a
 * plain BaseReturnModel is expected.
 */
namespace GarbeRel
{
    /// <summary>
    /// 操作结果：是否成功与消息
    /// </summary>
    public class BaseReturnModel
    {
        /// <summary>
        /// No check is made on either argument, so a null message is kept as null.
        /// </summary>
        public BaseReturnModel(bool succeed, string message)
        {
            Succeed = succeed;
            Message = message;
        }

        public bool Succeed { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// 带数据的操作结果
    /// </summary>
    public class BaseReturnModel<T> : BaseReturnModel
    {
        public BaseReturnModel(bool succeed, string message, T data) : base(succeed, message)
        {
            Data = data;
        }

        public T Data { get; set; }
    }

    public class BaseReturnModel<T1, T2> : BaseReturnModel
    {
        public BaseReturnModel(bool succeed, string message, T1 data1, T2 data2) : base(succeed, message)
        {
            Data1 = data1;
            Data2 = data2;
        }

        public T1 Data1 { get; set; }

        public T2 Data2 { get; set; }
    }

    public class BaseReturnModel<T1, T2, T3> : BaseReturnModel<T1, T2>
    {
        /// <summary>
        /// Data1 and Data2 are set by the two-value base constructor, so only Data3 is stored here.
        /// </summary>
        public BaseReturnModel(bool succeed, string message, T1 data1, T2 data2, T3 data3) : base(succeed, message, data1, data2)
        {
            Data3 = data3;
        }

        public T3 Data3 { get; set; }
    }
}
