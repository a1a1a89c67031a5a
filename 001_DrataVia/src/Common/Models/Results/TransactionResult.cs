using System.Collections.Generic;

namespace Common.Models.Results
{
    /// <summary>
    /// Holds a transaction's success flag, result and info dictionaries, and message, and combines
    /// results with two operators: | succeeds if either side did, and + only if both did. Both
    /// operators return the other side when one side is null, and otherwise merge both
    /// dictionaries, with the right side winning on shared keys. A merged result always has an
    /// empty message.
    /// </summary>
    public class TransactionResult: ITransactionResult
    {
        public bool Success { get; set; }
        public IDictionary<string, object> Result { get; set; }
        public IDictionary<string, object> Info { get; set; }
        public string Message { get; set; }

        public TransactionResult() {}

        public TransactionResult(bool success, IDictionary<string, object> result, string message = "", IDictionary<string, object> info = null)
        {
            Success = success;
            Result = result;
            Message = message;
            Info = info;
        }

        /// <summary>
        /// Here the message comes second, so TransactionResult(false, "text") sets Message, not
        /// Result.
        /// </summary>
        public TransactionResult(bool success, string message = "", IDictionary<string, object> result = null)
            : this(success, result, message) { }

        public static TransactionResult operator |(TransactionResult value1, ITransactionResult value2)
            => value1 | (TransactionResult)value2;

        public static TransactionResult operator |(TransactionResult value1, TransactionResult value2)
        {
            // A null left side, as at the start of a running total, returns value2 itself, not a
            // copy.
            if (value1 == null)
            {
                return value2;
            }

            if (value2 == null)
            {
                return value1;
            }

            var result = MergeDictionary(value1.Result, value2.Result);
            var info = MergeDictionary(value1.Info, value2.Info);

            return new TransactionResult(value1.Success || value2.Success)
            {
                Info = info,
                Result = result
            };
        }

        public static TransactionResult operator +(TransactionResult value1, ITransactionResult value2)
            => value1 + (TransactionResult) value2;

        public static TransactionResult operator +(TransactionResult value1, TransactionResult value2)
        {
            if (value1 == null)
            {
                return value2;
            }

            if (value2 == null)
            {
                return value1;
            }

            var result = MergeDictionary(value1.Result, value2.Result);
            var info = MergeDictionary(value1.Info, value2.Info);

            return new TransactionResult(value1.Success && value2.Success)
            {
                Info = info,
                Result = result
            };
        }

        /// <summary>
        /// Always builds a new dictionary, empty when both inputs are null, so a merged result
        /// never has a null Result or Info.
        /// </summary>
        private static IDictionary<string, object> MergeDictionary(IDictionary<string, object> first,
            IDictionary<string, object> second)
        {
            var result = new Dictionary<string, object>();

            if (first != null)
            {
                foreach (var item in first)
                {
                    result[item.Key] = item.Value;
                }
            }

            if (second != null)
            {
                foreach (var item in second)
                {
                    // Second entries overwrite first ones: {a:1, b:2} merged with {b:3} gives
                    // {a:1, b:3}.
                    result[item.Key] = item.Value;
                }
            }

            return result;
        }
    }
}
