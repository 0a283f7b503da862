namespace BraleZo.ReversiD.Utils
{
    using System;
    using System.Collections.Generic;
	using UniLinq;
    using UnityEngine;

    /// <summary>
    /// DiagnosticUtils
    /// </summary>
    public class DiagnosticUtils
    {
        #region Initialize

        private static List<DiagnosticDataObject> diagnosticList;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="BraleZo.ReversiD.Utils.DiagnosticUtils"/> class.
        /// </summary>
        static DiagnosticUtils()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            diagnosticList = new List<DiagnosticDataObject>();
        }

        #endregion

        #region Public-Method

        /// <summary>
        /// Sets the point.
        /// </summary>
        /// <param name="code">
        /// Code.
        /// </param>
        /// <param name="result">
        /// If set to <c>true</c> result.
        /// </param>
        /// <param name="once">
        /// If set to <c>true</c> once.
        /// </param>
        public static void SetPoint(DiagnosticCode code, bool result = true, bool once = false)
        {
            // A repeated code without once is logged and its result forced to false.
            if (diagnosticList.Any(item => item.Code == code) && !once)
            {
                Debug.LogWarning("code: " + code + " is defined in dupulicate.");
                result = false;
            }
            // Number is how many entries with this code already exist, so the first entry is 0.
            diagnosticList.Add(new DiagnosticDataObject(diagnosticList.FindAll(e => (e.Code == code)).Count(), code, result, once));
        }

        /// <summary>
        /// Checks the unused error code.
        /// </summary>
        /// <returns>
        /// The unused error code.
        /// </returns>
        /// <param name="number">
        /// Number.
        /// </param>
        public static DiagnosticCode CheckUnusedErrorCode(int number)
        {
            // XOR against all flags gives the flags of the enum missing from number.
            return (DiagnosticCode)(CorrectNumber() ^ number);
        }

        /// <summary>
        /// Exists the error.
        /// </summary>
        /// <returns>
        /// <c>true</c> if error exists; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasError()
        {
            // There is an error when any enum flag is not currently set.
            return (CorrectNumber() != DiagnosticCodeNumber());
        }

        /// <returns>
        /// The code number.
        /// </returns>
        public static int DiagnosticCodeNumber()
        {
            return (int)DiagnosticCode();
        }
        #endregion


        #region Private-Method

        /// <summary>
        /// Diagnostic the code.
        /// </summary>
        /// <returns>
        /// The code.
        /// </returns>
        private static DiagnosticCode DiagnosticCode()
        {
            // For each code, entries are applied in insertion order: a passing entry sets the
            // flag, and a failing entry clears it. Later WriteOnce entries that pass are skipped.
            DiagnosticCode diagnosticErrorCodes = 0;

            foreach (DiagnosticCode code in Enum.GetValues(typeof(DiagnosticCode)))
            {
                diagnosticList.ForEach(delegate (DiagnosticDataObject item)
                {
                    if (item.Code == code)
                    {
                        if (item.Number == 0 || !item.WriteOnce)
                        {
                            if (item.Result == true)
                            {
                                diagnosticErrorCodes |= code;
                                return;
                            }
                        }

                        if (diagnosticErrorCodes.HasFlag(code) && item.Result == false)
                        {
                            diagnosticErrorCodes &= ~code;
                        }
                    }
                });
            }

            return diagnosticErrorCodes;
        }

        /// <summary>
        /// Checks the unused error code enum.
        /// </summary>
        private static void CheckUnusedErrorCodeEnum()
        {
            DiagnosticCode result = 0;

            foreach (DiagnosticCode code in Enum.GetValues(typeof(DiagnosticCode)))
            {
                if (!diagnosticList.Any(item => item.Code == code))
                {
                    result |= code;
                }
            }

        }

        private static int CorrectNumber()
        {
            DiagnosticCode codeBits = (DiagnosticCode)0;
            foreach (DiagnosticCode code in Enum.GetValues(typeof(DiagnosticCode)))
            {
                codeBits |= code;
            }

            return (int)codeBits;
        }

        #endregion
    };

    /// <summary>
    /// Diagnostic.
    /// </summary>
    internal class DiagnosticDataObject
    {

        public DiagnosticDataObject(int number, DiagnosticCode code, bool result, bool once = false)
        {
            this.Number = number;
            this.Code = code;
            this.Result = result;
            this.WriteOnce = once;
        }

        public int Number
        {
            get;
            private set;
        }

        public DiagnosticCode Code
        {
            get;
            private set;
        }

        public bool Result
        {
            get;
            private set;
        }

        public bool WriteOnce
        {
            get;
            private set;
        }
    };

    /// <summary>
    /// Enum extensions.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Determines if has flag.
        /// </summary>
        /// <returns>
        /// <c>true</c> if has flag; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="self">
        /// Self.
        /// </param>
        /// <param name="flag">
        /// Flag.
        /// </param>
        public static bool HasFlag(this Enum self, Enum flag)
        {
            // Both values must be the same enum type. Convert.ToUInt64 can throw for negative
            // underlying values.
            if (self.GetType() != flag.GetType())
            {
                throw new ArgumentException("flag の型が、現在のインスタンスの型と異なっています。");
            }

            // いちいちnullかどうかを判定するのは面倒なので、
            // null許容型を基本型に変換できるメソッドを使ってunboxingする。
            ulong num_self = Convert.ToUInt64(self);
            ulong num_flag = Convert.ToUInt64(flag);

            // When flag is 0, this is always true.
            return ((num_self & num_flag) == num_flag);
        }
    }

}
