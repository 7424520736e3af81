/*
 * Builds SQL text from resource-string fragments, creates SQL Server commands and parameters, runs
 * scalar, reader, non-query and table queries, and converts reader and row values into .NET
 * values. GetDatabaseType and GetProviderKind both return 0, so commands, adapters and typed
 * parameters take the SqlClient branches. Methods given a null connection create one through
 * ConnectionFactory and close it in finally. A connection the caller supplies is opened if it is
 * closed and left open. Failures are stored in the shared static LastError, or shown through
 * MessageBoxHelper when IsLoggingEnabled is set. Several methods return null, -1 or a default
 * value instead of throwing.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OracleClient;
using Project.Utility.Email.Inbound.DataObjects;

using System.Reflection;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Every member is static, so the flags and LastError below are shared by all callers in the
/// process.
/// </summary>
internal class DbHelper {

    internal const string MarkerU = "U";
    internal const string MarkerI = "I";
    internal const string MarkerS = "S";
    internal const string MarkerA = "A";
    internal const string MarkerM = "M";
    internal const string MarkerL = "L";
    internal const string MarkerT = "T";
    internal const string MarkerG = "G";
    /// <summary>
    /// The primary and secondary flag pairs hold the same text, so a value compared against either
    /// pair gives the same result.
    /// </summary>
    internal const string PrimaryYesFlag = "Y";
    internal const string PrimaryNoFlag = "N";
    internal const string SecondaryYesFlag = "Y";
    internal const string SecondaryNoFlag = "N";
    internal const string CommServerName = "CommServer";

    /// <summary>
    /// When true, ExecuteScalarObject, TryExecuteScalarInt and ExecuteReaderValue show the SQL and
    /// the error text through MessageBoxHelper, and LastError is left untouched.
    /// </summary>
    internal static bool IsLoggingEnabled = false;
    /// <summary>
    /// Each failure overwrites this rather than appending to it. ExecuteNonQueryWithError stores
    /// only the exception message, while the other methods prefix it with the SQL text.
    /// ExecuteReader and ExecuteDataTable set it whatever IsLoggingEnabled says and then rethrow.
    /// </summary>
    internal static string LastError = "";
    internal static bool IsTraceEnabled = true;

    /// <summary>
    /// Holds audit columns read by ReadRecordFromReader. A numeric member holds -1 when its column
    /// was NULL.
    /// </summary>
    internal struct EmailRecord {
        internal long CreatedAt;
        internal string CreatedBy;
        internal long ChangedAt;
        internal string ChangedBy;
        internal long RowVersion;
    }


    internal struct OptionsRecord {
        internal bool IsEnabled;
        internal bool IsActive;
        internal int Priority;
        internal string Label;
    }


    /// <summary>
    /// An out parameter must have every field assigned before the method returns. A field added to
    /// EmailRecord must therefore also be assigned here, or the method no longer compiles.
    /// </summary>
    internal static void ResetRecord(out EmailRecord record) {

        record.CreatedAt = 0;


        record.CreatedBy = "";

        record.ChangedAt = 0;


        record.ChangedBy = "";


        record.RowVersion = 0;

    }



    /// <summary>
    /// Same out-parameter rule as ResetRecord: each OptionsRecord field must be assigned here.
    /// </summary>
    internal static void ResetOptions(out OptionsRecord options) {

        options.IsEnabled = false;


        options.IsActive = false;



        options.Priority = 0;



        options.Label = "";


    }

    /// <summary>
    /// Builds a struct whose fields all hold a placeholder, choosing the value by field name first
    /// and by field type second. With fillSampleValues and a struct {int A; string B; long? C}, the
    /// result is A=1, B="B", C=2, because only numeric fields advance count. Without the flag the
    /// result is A=-1, B="", and C stays null. Bool fields get false and DateTime fields get the
    /// local DateTime.Now. DateTime? fields and any other type keep their default.
    /// </summary>
    internal static T FillStructFields<T>(bool fillSampleValues = false) where T : struct {

        T data = new T();
        int count = 1;

        Type type = typeof(T);
        FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        for (int i = 0; i < fields.Length; i++) {
            FieldInfo fi = fields[i];

            // The name test comes before the type tests, so a field whose name matches one of
            // these resource strings gets a reset nested record whatever its type.
            if (fi.Name == ResourceStrings.GetString(92932)) {


                OptionsRecord tdata;
                ResetOptions(out tdata);
                // SetValueDirect with __makeref writes into the local struct itself.
                // FieldInfo.SetValue on a struct would change only a boxed copy, and data would
                // come back unchanged.
                type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), tdata);

            } else if (fi.Name == ResourceStrings.GetString(92960)) {
                EmailRecord tdata;
                ResetRecord(out tdata);
                type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), tdata);


            } else if (fi.FieldType.UnderlyingSystemType == typeof(short)
                || fi.FieldType.UnderlyingSystemType == typeof(int)
                || fi.FieldType.UnderlyingSystemType == typeof(long)

                || fi.FieldType.UnderlyingSystemType == typeof(ushort)
                || fi.FieldType.UnderlyingSystemType == typeof(uint)
                || fi.FieldType.UnderlyingSystemType == typeof(ulong)

                || fi.FieldType.UnderlyingSystemType == typeof(double)
                || fi.FieldType.UnderlyingSystemType == typeof(float)
                || fi.FieldType.UnderlyingSystemType == typeof(decimal)
                ) {

                // -1 follows the same "no value" convention that NullableIntToString and
                // NullableIntToDbValue turn into NULL. Convert.ChangeType then turns the int into
                // the field's own type, so a double field gets -1.0.
                int tdata = -1;

                if (fillSampleValues) {
                    tdata = count;
                    count++;
                }

                type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), Convert.ChangeType(tdata, fi.FieldType));

            } else if (fi.FieldType.UnderlyingSystemType == typeof(short?)
                || fi.FieldType.UnderlyingSystemType == typeof(int?)
                || fi.FieldType.UnderlyingSystemType == typeof(long?)

                || fi.FieldType.UnderlyingSystemType == typeof(ushort?)
                || fi.FieldType.UnderlyingSystemType == typeof(uint?)
                || fi.FieldType.UnderlyingSystemType == typeof(ulong?)

                || fi.FieldType.UnderlyingSystemType == typeof(double?)
                || fi.FieldType.UnderlyingSystemType == typeof(float?)
                || fi.FieldType.UnderlyingSystemType == typeof(decimal?)
                ) {

                int? tdata = null;

                if (fillSampleValues) {
                    tdata = count;
                    count++;
                }



                // Nothing is written when tdata is null, so nullable fields stay null unless
                // sample values are requested. The target is the underlying type because
                // Convert.ChangeType cannot convert to Nullable<T>.
                if (tdata.HasValue) type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), Convert.ChangeType(tdata.Value, Nullable.GetUnderlyingType(fi.FieldType)));

            } else if (fi.FieldType.UnderlyingSystemType == typeof(string)) {

                string tdata = string.Empty;

                if (fillSampleValues) {
                    tdata = fi.Name; //這樣 Grid 在呈現時如果沒有繫結就會把欄位名稱出來
                }


                type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), tdata);

            } else if (fi.FieldType.UnderlyingSystemType == typeof(bool)) {
                // Bool fields are set to false even when sample values are requested.
                type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), false);

            } else if (fi.FieldType.UnderlyingSystemType == typeof(DateTime)) {

                // The current local time is used in both modes, so two calls produce different
                // values.
                type.GetField(fi.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValueDirect(__makeref(data), DateTime.Now);

            } else if (fi.FieldType.UnderlyingSystemType == typeof(DateTime?)) {


            }

        }
        return data;
    }

    /// <summary>
    /// Numeric columns go through GetInt64Value, which turns NULL into -1. String columns use
    /// ToString, and DBNull.Value.ToString() is an empty string.
    /// </summary>
    internal static EmailRecord ReadRecordFromReader(DbDataReader dr) {
        EmailRecord data;
        ResetRecord(out data);
        data.CreatedAt = GetInt64Value(dr, ResourceStrings.GetString(92059));
        data.CreatedBy = dr[ResourceStrings.GetString(92086)].ToString();
        data.ChangedAt = GetInt64Value(dr, ResourceStrings.GetString(92076));
        data.ChangedBy = dr[ResourceStrings.GetString(92033)].ToString();
        data.RowVersion = GetInt64Value(dr, ResourceStrings.GetString(92127));
        return data;

    }


    /// <summary>
    /// Mode 2 and mode 3 each declare one string and one Int32 parameter, and every mode then adds
    /// one final string parameter. AddParameterValues looks parameters up by name, so it must be
    /// called with the same mode after this one, and the names it uses must match the ones declared
    /// here.
    /// </summary>
    protected static void AddParameters(DbCommand cmd, int mode) {

        if (mode == 2) {
            cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(92145), DbType.String, IntConstants.Value(10)));
            cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(91934), DbType.Int32, IntConstants.Value(10)));
        } else if (mode == 3) {
            cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(91966), DbType.String, IntConstants.Value(10)));
            cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(91974), DbType.Int32, IntConstants.Value(10)));
        }




        cmd.Parameters.Add(CreateParameter(ResourceStrings.GetString(92013), DbType.String, IntConstants.Value(10)));
    }

    /// <summary>
    /// Mode 2 and mode 3 both assign the null text and the current Unix seconds, in opposite lookup
    /// order. The final parameter gets 0 in every mode. Modes other than 2 and 3 set only that last
    /// parameter.
    /// </summary>
    protected static void AddParameterValues(DbCommand cmd, int mode) {
        if (mode == 2) {
            cmd.Parameters[ResourceStrings.GetString(91778)].Value = GetNullText();
            cmd.Parameters[ResourceStrings.GetString(91818)].Value = UnixTime.UnixSecondsNow();
        } else if (mode == 3) {
            cmd.Parameters[ResourceStrings.GetString(91838)].Value = UnixTime.UnixSecondsNow();
            cmd.Parameters[ResourceStrings.GetString(91826)].Value = GetNullText();
        }

        cmd.Parameters[ResourceStrings.GetString(91847)].Value = 0;

    }

    /// <summary>
    /// The value is fixed at 1, so BuildQuery, BuildTenantFilter and BuildSelectById always append
    /// their tenant clause.
    /// </summary>
    internal static int GetTenantId() {
        return 1;
    }

    internal static string GetNullText() {
        return ResourceStrings.GetString(91866);
    }

    /// <summary>
    /// 0 selects the SqlParameter branch of CreateParameter.
    /// </summary>
    internal static int GetProviderKind() {

        return 0;

    }

    internal static string AppendSuffix(string inputValue) {
        return inputValue + ResourceStrings.GetString(91887);
    }

    /// <summary>
    /// inputValue is inserted twice without quoting, and a non-blank whereValue is wrapped between
    /// two fragments. Because of this, callers must pass text they have already escaped, for
    /// example through TrimAndEscapeQuotes. The tenant clause is a format string whose {0} is the
    /// tenant id.
    /// </summary>
    internal static string BuildQuery(string inputValue, string whereValue = "") {


        string strSQL = ResourceStrings.GetString(91883) + inputValue
            + ResourceStrings.GetString(91649)

            + inputValue
            + ResourceStrings.GetString(91677);

        if (!String.IsNullOrWhiteSpace(whereValue)) {
            strSQL += ResourceStrings.GetString(90517) + whereValue + ResourceStrings.GetString(90545);
        }

        if (GetTenantId() > 0) {
            strSQL += string.Format(ResourceStrings.GetString(90573), GetTenantId());
        }

        return strSQL;
    }

    /// <summary>
    /// Returns an empty string only when the tenant id is not positive. In the alias form, {0} is
    /// the alias and {1} is the tenant id.
    /// </summary>
    internal static string BuildTenantFilter(string tableAlias = "") {

        string filter = "";



        if (GetTenantId() > 0) {




            if (String.IsNullOrWhiteSpace(tableAlias)) {
                filter = string.Format(ResourceStrings.GetString(90594), GetTenantId());
            } else {
                filter = string.Format(ResourceStrings.GetString(91088), tableAlias, GetTenantId());
            }


        }

        return filter;

    }

    /// <summary>
    /// Null and whitespace-only input both give the same fragment. Any other input is wrapped in
    /// one fragment on both sides. The Trim is only a test, so "  ab " keeps its spaces inside the
    /// wrapping. Quotes inside the value are not escaped here.
    /// </summary>
    internal static string QuoteOrNull(string inputValue) {


        if (inputValue == null) {
            return ResourceStrings.GetString(73173);
        } else {

            if (inputValue.Trim() == "") {
                return ResourceStrings.GetString(73173);
            } else {
                return ResourceStrings.GetString(73193) + inputValue + ResourceStrings.GetString(73193);
            }

        }



    }

    /// <summary>
    /// -1 and null both give the same fragment, so -1 itself can never be written as a value. For
    /// example, 5 becomes "5".
    /// </summary>
    internal static string NullableIntToString(int? inputValue) {
        if (inputValue == -1 || inputValue == null) {
            return ResourceStrings.GetString(73205);
        } else {
            return inputValue.ToString();
        }

    }

    /// <summary>
    /// -1 and null map to one fragment. Other values are formatted with the current culture. Every
    /// occurrence of one character is then replaced by another, both chosen through IntConstants,
    /// so the output does not vary with the culture's separator.
    /// </summary>
    internal static string FormatNullableDouble(double? inputValue) {
        if (inputValue == -1 || inputValue == null) {
            return ResourceStrings.GetString(72969);
        }

        string strValue = inputValue.ToString();

        if (strValue.IndexOf((char)IntConstants.Value(30)) != -1) {
            return strValue.Replace((char)IntConstants.Value(30),
                (char)IntConstants.Value(41));
        }

        return strValue;


    }

    /// <summary>
    /// Blank text becomes DBNull. Any other text is returned as given, without trimming.
    /// </summary>
    internal static object StringToDbValue(string inputValue) {


        if (string.IsNullOrWhiteSpace(inputValue)) {
            return System.DBNull.Value;
        } else {
            return inputValue;
        }

    }

    /// <summary>
    /// -1 and null become DBNull, so a parameter given -1 is sent as NULL.
    /// </summary>
    internal static object NullableIntToDbValue(int? inputValue) {
        if (inputValue == -1 || inputValue == null) {
            return System.DBNull.Value;
        } else {
            return inputValue;
        }

    }

    /// <summary>
    /// Same -1/null rule as NullableIntToDbValue, for long values.
    /// </summary>
    internal static object NullableLongToDbValue(long? inputValue) {
        if (inputValue == -1L || inputValue == null) {
            return System.DBNull.Value;
        } else {
            return inputValue;
        }

    }

    /// <summary>
    /// Null becomes an empty string. Otherwise the text is trimmed and each occurrence of one
    /// fragment is replaced with another.
    /// </summary>
    internal static string TrimAndEscapeQuotes(string inputValue) {
        if (inputValue == null) {
            return "";
        }

        inputValue = inputValue.Trim();

        inputValue = inputValue.Replace(ResourceStrings.GetString(72960), ResourceStrings.GetString(72988));

        return inputValue;
    }

    /// <summary>
    /// Trimming happens first, then the cut to maxLength, then the optional replacement. For
    /// example, "  abcdef " with maxLength 4 gives "abcd". A negative maxLength makes Substring
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    internal static string TruncateString(string inputValue, int maxLength, bool escapeQuotes = true) {
        if (inputValue == null) {
            return "";
        }

        inputValue = inputValue.Trim();

        if (inputValue.Length > maxLength) {
            inputValue = inputValue.Substring(0, maxLength);
        }

        if (escapeQuotes) {
            inputValue = inputValue.Replace(ResourceStrings.GetString(72996), ResourceStrings.GetString(72998));
        }

        return inputValue;
    }

    /// <summary>
    /// An empty columnName returns default(T) without touching the reader, which lets GetKeyList
    /// read keys only. A decimal column read as a non-decimal T is converted to T's underlying
    /// type. For example, 12m read as int? becomes int 12 and is then unboxed into int?. Other
    /// column types must match T for GetFieldValue&lt;T&gt;.
    /// </summary>
    public static T GetValueOrNull<T>(DbDataReader sdr, string columnName) {
        if (string.IsNullOrEmpty(columnName)) { return default(T); }

        int index = sdr.GetOrdinal(columnName);
        if (sdr.IsDBNull(index)) { return default(T); }
        if (sdr.GetFieldType(index) == typeof(Decimal)) {
            if (typeof(T) != typeof(System.Decimal)) {
                return (T)Convert.ChangeType(sdr.GetFieldValue<decimal>(index), Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
        }


        T result = sdr.GetFieldValue<T>(index);
        if (result is System.DBNull) {
            return default(T);
        } else {
            return result;
        }

    }

    /// <summary>
    /// The provider type of the column picks the getter, and NULL gives -1 in every branch. A
    /// decimal is cast to int, so 3.9 becomes 3, and a decimal outside the int range throws
    /// OverflowException. A column type not listed here throws.
    /// </summary>
    internal static int GetInt32Value(DbDataReader sdr, string columnName) {
        int index = sdr.GetOrdinal(columnName);

        Type ftype = sdr.GetFieldType(index);
        int result;
        if (ftype == typeof(decimal)) {
            result = sdr.IsDBNull(index) ? -1 : (int)sdr.GetDecimal(index);
        } else if (ftype == typeof(byte)) {
            result = sdr.IsDBNull(index) ? -1 : Convert.ToInt32(sdr.GetByte(index));
        } else if (ftype == typeof(short)) {
            result = sdr.IsDBNull(index) ? -1 : Convert.ToInt32(sdr.GetInt16(index));
        } else if (ftype == typeof(int)) {
            result = sdr.IsDBNull(index) ? -1 : sdr.GetInt32(index);
        } else if (ftype == typeof(long)) {
            result = sdr.IsDBNull(index) ? -1 : (int)sdr.GetInt64(index);
        } else {
            throw new Exception(ResourceStrings.GetString(73025) + sdr.GetFieldType(index).ToString() + ResourceStrings.GetString(73040));
        }


        return result;
    }

    /// <summary>
    /// Convert.ToInt64 accepts any numeric column. NULL gives -1, so a stored -1 cannot be told
    /// apart from NULL.
    /// </summary>
    internal static long GetInt64Value(DbDataReader sdr, string columnName) {
        int index = sdr.GetOrdinal(columnName);

        if (!sdr.IsDBNull(index)) {
            return Convert.ToInt64(sdr[columnName]);
        }

        return -1L;

    }

    internal static int GetDatabaseType() {
        return 0;
    }

    /// <summary>
    /// tableName is inserted three times, the last time through a format string whose {0} is the
    /// table and {1} is the id. The tenant clause is then appended.
    /// </summary>
    internal static string BuildSelectById(string tableName, int id) {

        string strSQL = ResourceStrings.GetString(72740) + tableName
            + ResourceStrings.GetString(73387)

            + tableName
            + ResourceStrings.GetString(73219)

            + string.Format(ResourceStrings.GetString(73245), tableName, id);


        if (GetTenantId() > 0) {
            strSQL += string.Format(ResourceStrings.GetString(73279), GetTenantId());
        }

        return strSQL;
    }


    internal static bool RecordExists(string tableName, int id) {
        return ExecuteNonQuery(ResourceStrings.GetString(73284) + tableName + ResourceStrings.GetString(73333) + string.Format(ResourceStrings.GetString(71818), tableName, id), null, null) >= 0;
    }

    internal static void CloseReader(DbDataReader sdr) {
        if (sdr != null) {
            sdr.Close();
        }
    }

    /// <summary>
    /// The reader is closed before the connection because the reader needs an open connection until
    /// it is closed.
    /// </summary>
    internal static void CloseReaderAndConnection(DbConnection conn, DbDataReader sdr) {
        if (sdr != null) {
            sdr.Close();
        }

        ConnectionFactory.CloseConnection(conn);
    }

    /// <summary>
    /// The name is prefixed with a fragment, and a null value becomes DBNull.Value so the parameter
    /// is sent as NULL. This overload always builds a SqlParameter.
    /// </summary>
    internal static DbParameter CreateParameter(string name, object value) {
        return new SqlParameter(ResourceStrings.GetString(71848) + name, value ?? DBNull.Value);
    }

    /// <summary>
    /// String and StringFixedLength both map to VarChar. Null is returned for any other DbType, and
    /// for provider kinds other than 0 and 1.
    /// </summary>
    internal static DbParameter CreateParameter(string name, DbType DataType, int size) {

        if (GetProviderKind() == 0) {

            if (DataType == DbType.String) {
                return new SqlParameter(ResourceStrings.GetString(71848) + name, SqlDbType.VarChar, size);
            }

            if (DataType == DbType.StringFixedLength) {
                return new SqlParameter(ResourceStrings.GetString(71848) + name, SqlDbType.VarChar, size);
            }

            if (DataType == DbType.Int32) {
                return new SqlParameter(ResourceStrings.GetString(71848) + name, SqlDbType.Int, size);
            }

        } else if (GetProviderKind() == 1) {

            if (DataType == DbType.String) {
                return new OracleParameter(ResourceStrings.GetString(71848) + name, OracleType.VarChar, size);
            }

            if (DataType == DbType.StringFixedLength) {
                return new OracleParameter(ResourceStrings.GetString(71848) + name, OracleType.VarChar, size);
            }

            if (DataType == DbType.Int32) {
                return new OracleParameter(ResourceStrings.GetString(71848) + name, OracleType.Int32, size);
            }

        }

        return null;
    }


    /// <summary>
    /// 傳出一個 Command 物件
    /// </summary>
    /// <param name="strSql"></param>
    /// <param name="conn"></param>
    /// <returns></returns>
    internal static DbCommand CreateCommand(string strSql, DbConnection conn, params DbParameter[] parameters) {

        return CreateCommandWithTransaction(strSql, conn, null, parameters);
    }

    /// <summary>
    /// The casts require SqlConnection and SqlTransaction objects, and any other provider's objects
    /// throw InvalidCastException. A parameter object can belong to only one command's collection,
    /// so adding the same DbParameter to a second command throws.
    /// </summary>
    internal static DbCommand CreateCommandWithTransaction(string strSql, DbConnection conn, DbTransaction trans, params DbParameter[] parameters) {
        DbCommand cmd = null;

        if (GetDatabaseType() == 0) {

            if (trans == null) {
                cmd = new SqlCommand(strSql, (SqlConnection)conn);
            } else {
                cmd = new SqlCommand(strSql, (SqlConnection)conn, (SqlTransaction)trans);
            }


        }

        cmd.CommandTimeout = IntConstants.Value(123);
        cmd.Parameters.AddRange(parameters);

        return cmd;
    }

    /// <summary>
    /// ExecuteScalarObject catches its own errors and returns null, so -1 here means no row, a NULL
    /// value, or a failed query. LastError tells these cases apart. A non-numeric result still
    /// throws in Convert.ToInt32.
    /// </summary>
    internal static int ExecuteScalarInt(string strSql, DbConnection conn = null) {



        object ansValue = ExecuteScalarObject(strSql, conn, null);
        if(ansValue == null || (ansValue == DBNull.Value)) {
            return -1;
        }

        return Convert.ToInt32(ansValue);


    }

    /// <summary>
    /// TryExecuteScalarInt already returns defValue on every failure, so GetValueOrDefault only
    /// unwraps the non-null result.
    /// </summary>
    internal static int ExecuteScalarIntOrDefault(string strSql, DbConnection conn, DbTransaction trans, int defValue) {
        return TryExecuteScalarInt(strSql, conn, trans, defValue).GetValueOrDefault(defValue);
    }

    /// <summary>
    /// Null, DBNull, empty text and values that cannot be converted all give defValue. For example,
    /// "12" gives 12, "abc" gives defValue, and a double 3.7 rounds to 4. The outer catch covers
    /// exceptions that escape ExecuteScalarObject, such as blank SQL or a failure while creating
    /// the default connection.
    /// </summary>
    public static int? TryExecuteScalarInt(string strSql, DbConnection conn = null, DbTransaction trans = null, int? defValue = null, params DbParameter[] parameters) {


        try {
            object ansValue = ExecuteScalarObject(strSql, conn, trans, parameters);
            if (ansValue == null || (ansValue == DBNull.Value)) {
                return defValue;
            } else if (string.IsNullOrEmpty(ansValue?.ToString())) {
                return defValue;
            } else {
                try {
                    return Convert.ToInt32(ansValue);
                } catch {
                    return defValue;
                }
                
            }

        } catch (Exception ex) {

            if (IsLoggingEnabled) {
                MessageBoxHelper.ShowTwoPartMessage(strSql, ex.Message);
            } else {
                LastError = strSql + ResourceStrings.GetString(70027) + ex.Message;
            }

            return defValue;
        }

    }

    internal static string ExecuteScalarString(string strSql, DbConnection conn = null, DbTransaction trans = null) {


        object ansValue = ExecuteScalarObject(strSql, conn, trans);
        if (ansValue == null || (ansValue == DBNull.Value)) {
            return "";
        } else {
            return ansValue.ToString();
        }

    }

    /// <summary>
    /// isConnOpen marks a connection created here, and only that connection is closed in finally.
    /// ExecuteScalar returns null for an empty result and DBNull for a NULL first column. Errors
    /// also return null, so null alone does not show that the query failed.
    /// </summary>
    internal static object ExecuteScalarObject(string strSql, DbConnection conn, DbTransaction trans, params DbParameter[] parameters) {


        if (strSql.Trim().Length == 0) {
            throw new Exception(ResourceStrings.GetString(70038));
        }

        bool isConnOpen = false;

        if (conn == null) {
            conn = ConnectionFactory.CreateDefaultConnection();
            isConnOpen = true;
        }


        try {
            if (conn.State == ConnectionState.Closed) {
                conn.Open();
            }

            return CreateCommandWithTransaction(strSql, conn, trans, parameters).ExecuteScalar();

        } catch (Exception ex) {


            if (IsLoggingEnabled) {
                MessageBoxHelper.ShowTwoPartMessage(strSql, ex.Message);
            } else {
                LastError = strSql + ResourceStrings.GetString(70074) + ex.Message;
            }

            return null;
        } finally {

            if (isConnOpen) {
                ConnectionFactory.CloseConnection(conn);
            }
        }

    }

    /// <summary>
    /// Reads only the first row, at a zero-based column index. An index out of range throws inside
    /// the try and comes back as null. Unlike ExecuteScalarObject, every error is also written to
    /// AuditEventRepository before being shown or stored. The using blocks dispose the reader and
    /// command before finally closes a connection created here.
    /// </summary>
    internal static object ExecuteReaderValue(string strSql, int columnIndex, DbConnection conn, DbTransaction trans) {


        if (strSql.Trim().Length == 0) {
            throw new Exception(ResourceStrings.GetString(69934));
        }

        bool isConnOpen = false;

        if (conn == null) {
            conn = ConnectionFactory.CreateDefaultConnection();
            isConnOpen = true;
        }


        try {
            if (conn.State == ConnectionState.Closed) {
                conn.Open();
            }



            using (DbCommand cmd = CreateCommandWithTransaction(strSql, conn, trans))
            using (DbDataReader dr = cmd.ExecuteReader()) {
                if (dr.Read()) {
                    return dr.GetValue(columnIndex);
                } else {
                    return null;
                }
            }




        } catch (Exception ex) {


            AuditEventRepository.AddDatabaseErrorEvent(strSql, ex.Message);
            if (IsLoggingEnabled) {
                MessageBoxHelper.ShowTwoPartMessage(strSql, ex.Message);
            } else {
                LastError = strSql + ResourceStrings.GetString(70581) + ex.Message;
            }

            return null;
        } finally {

            if (isConnOpen) {
                ConnectionFactory.CloseConnection(conn);
            }
        }

    }



    /// <summary>
    /// conn must not be null. The reader is returned open, so the caller must close the reader and
    /// then the connection, for example with CloseReaderAndConnection. Without MARS, SqlClient
    /// refuses another command on that connection while the reader is open. Errors are stored in
    /// LastError and rethrown.
    /// </summary>
    internal static DbDataReader ExecuteReader(string strSql, DbConnection conn, DbTransaction trans = null, bool AutoCloseConnection = true, params DbParameter[] parameters) {

        if (strSql.Trim().Length == 0) {
            throw new Exception(ResourceStrings.GetString(70487));
        }

        try {

            if (conn.State == ConnectionState.Closed) {
                conn.Open();
            }

            if (trans != null) {
                return CreateCommandWithTransaction(strSql, conn, trans, parameters).ExecuteReader();
            } else {
                return CreateCommand(strSql, conn, parameters).ExecuteReader();
            }


        } catch (Exception ex) {
            LastError = strSql + ResourceStrings.GetString(70282) + ex.Message;
            throw;
        }
    }

    /// <summary>
    /// INT 是傳回受影響的筆數, 非序號, 使用時請注意  回應受影響筆數, 允許 -1
    /// INT CommandObj.ExecuteNonQuery(); 
    /// </summary>
    /// <param name="strSql"></param>
    /// <param name="conn"></param>
    /// <returns></returns>
    internal static int ExecuteNonQuery(string strSql, DbConnection conn = null, DbTransaction trans = null, params DbParameter[] parameters) {

        return ExecuteNonQueryWithError(strSql, conn, trans, true, out _, parameters);

    }

    /// <summary>
    /// Blank SQL throws before the try. The default connection is created inside the try, so a
    /// failure to create it is caught here too. On success the method returns the affected-row
    /// count, which SqlClient reports as -1 for statements that affect no rows, such as SET NOCOUNT
    /// ON. On failure it returns IntConstants.Value(29) and stores only the message in LastError.
    /// </summary>
    internal static int ExecuteNonQueryWithError(string strSql, DbConnection conn, DbTransaction trans, bool AutoCloseConnection, out string notifyMessage, params DbParameter[] parameters) {

        notifyMessage = "";

        if (strSql.Trim().Length == 0) {
            throw new Exception(ResourceStrings.GetString(70276));
        }

        bool isConnOpen = false;

        try {

            if (conn == null) {
                conn = ConnectionFactory.CreateDefaultConnection();
                isConnOpen = true;
            }

            if (conn.State == ConnectionState.Closed) {
                conn.Open();
            }

            if (trans != null) {
                return CreateCommandWithTransaction(strSql, conn, trans, parameters).ExecuteNonQuery();
            } else {
                return CreateCommandWithTransaction(strSql, conn, null, parameters).ExecuteNonQuery();
            }


        } catch (Exception ex) {
            LastError = ex.Message;
            return IntConstants.Value(29);
        } finally {

            if (isConnOpen) {
                ConnectionFactory.CloseConnection(conn);
            }

        }

    }

    /// <summary>
    /// A column name not found in the table gives index -1, and dr.IsNull then throws. NULL and
    /// empty text both give default(T). Other values convert to T's underlying type. For example,
    /// "42" read as int? becomes int 42 and is then unboxed.
    /// </summary>
    internal static T GetRowValue<T>(DataRow dr, string columnName) {
        int index = dr.Table.Columns.IndexOf(columnName);
        if (dr.IsNull(index)) { return default(T); }
        object value = dr[index];
        if (string.IsNullOrEmpty(value?.ToString())) { return default(T); }
        if (dr.Table.Columns[columnName].DataType == typeof(Decimal)) {
            if (typeof(T) != typeof(System.Decimal)) {
                return (T)Convert.ChangeType(Convert.ToDecimal(value), Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            }
        }

        return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));

    }

    /// <summary>
    /// The connection comes from ConnectionFactory and is closed in finally. NULL cells become
    /// empty strings through ToString.
    /// </summary>
    internal static List<string> GetColumnValues(string strSql, string columnName) {

        DbConnection conn = ConnectionFactory.OpenDefaultConnection();
        try {
            List<string> ListData = new List<string>();
            DbDataReader sdr = ExecuteReader(strSql, conn, null, true);
            while (sdr.Read()) {
                ListData.Add(sdr[columnName].ToString());
            }

            return ListData;
        } finally {
            ConnectionFactory.CloseConnection(conn);
        }




    }



  

    /// <summary>
    /// A decimal column whose name ends with either resource fragment is converted with
    /// Convert.ChangeType to typeof(T) itself. T must therefore be a non-nullable type on that
    /// path, because ChangeType cannot convert to Nullable&lt;T&gt;. All other columns go through
    /// GetFieldValue&lt;T&gt;, which needs T to match the provider type.
    /// </summary>
    public static T GetReaderValue<T>(DbDataReader sdr, string columnName) {


        int index = sdr.GetOrdinal(columnName);

        if (columnName.EndsWith(ResourceStrings.GetString(70399), StringComparison.Ordinal) || columnName.EndsWith(ResourceStrings.GetString(70151), StringComparison.Ordinal)) {
            if (sdr.GetFieldType(index) == typeof(Decimal)) {
                return sdr.IsDBNull(index) ? default(T) : (T)Convert.ChangeType(sdr.GetDecimal(index), typeof(T));
            }
        }



        if (sdr.IsDBNull(index)) {
            return default(T);
        }

        T result = sdr.GetFieldValue<T>(index);
        if (result is System.DBNull) {
            return default(T);
        } else {
            return result;
        }

    }

    /// <summary>
    /// The empty value-column name makes GetValueOrNull skip the value column. Keys are read as
    /// int? so NULL keys can be dropped before unwrapping.
    /// </summary>
    internal static List<int> GetKeyList(string strSql, string keyColumnName) {

        return ExecuteKeyValueList<int?, string>(strSql, keyColumnName, "", null, null).Where(id => id.Key.HasValue).Select(id => id.Key.Value).ToList();


    }

    /// <summary>
    /// 讓 SQL 的 Table 資料可依給定的  Key 和 Value 傳出 List<KeyValuePair> array 出來
    /// </summary>
    /// <param name="strSql"></param>
    /// <param name="keyColumnName"></param>
    /// <param name="valueColumnName"></param>
    /// <returns></returns>
    internal static List<KeyValuePair<T0, T1>> ExecuteKeyValueList<T0, T1>(string strSql, string keyColumnName, string valueColumnName, DbConnection conn = null, DbTransaction trans = null) {

        List<KeyValuePair<T0, T1>> ListData = new List<KeyValuePair<T0, T1>>();

        bool isConnOpen = false;

        if (conn == null) {
            conn = ConnectionFactory.CreateDefaultConnection();
            isConnOpen = true;
        }

        DbDataReader sdr = null;

        try {

            sdr = ExecuteReader(strSql, conn, trans, true);
            while (sdr.Read()) {
                ListData.Add(new KeyValuePair<T0, T1>(GetValueOrNull<T0>(sdr, keyColumnName), GetValueOrNull<T1>(sdr, valueColumnName)));
            }

        } finally {

            if (isConnOpen) {
                ConnectionFactory.CloseConnection(conn);
            }

            if (sdr != null) {
                sdr.Close();
            }

        }

        return ListData;


    }

    /// <summary>
    /// With no connection, the adapter is built from the connection string and Fill opens and
    /// closes its own connection. With a supplied connection, Fill opens and closes it only if it
    /// was closed, and leaves an already open connection open. Null is returned when the database
    /// type is not 0.
    /// </summary>
    internal static DbDataAdapter CreateDataAdapter(string strSql, DbConnection conn = null) {

        DbDataAdapter sda = null;

        if (GetDatabaseType() == 0) {
            if (conn == null) {
                sda = new SqlDataAdapter(strSql, ConnectionFactory.GetConnectionString());

            } else {
                sda = new SqlDataAdapter(strSql, (SqlConnection)conn);

            }
        }

        return sda;
    }


    /// <summary>
    /// The timeout is set on the adapter's SelectCommand before Fill. Errors are stored in
    /// LastError with the SQL and then rethrown.
    /// </summary>
    internal static DataTable ExecuteDataTable(string strSql, DbConnection conn = null) {

        DataTable dt = new DataTable();

        DbDataAdapter sda = CreateDataAdapter(strSql, conn);
        try {
            sda.SelectCommand.CommandTimeout = IntConstants.Value(123);
            sda.Fill(dt);
        } catch (Exception ex) {
            LastError = strSql + ResourceStrings.GetString(70282) + ex.Message;
            throw;
        }

        return dt;

    }

}
