/*
 * Wraps the SQL Server access for the import: most methods run one stored procedure and either
 * read its rows into a DataTable, DataSet, list or dictionary, or write changed rows back.
 * Instance methods share the con connection, and some also the cmd command, opening and closing
 * con around each call. The static helpers ExecuteScalar, ExecuteNonQuery, GetDataSet and
 * GetDataReader instead build a new connection from the static connectionString every time. The
 * update methods load or receive a destination table, copy values from matching source rows in
 * nested loops, then let a SqlDataAdapter send each modified row through an update procedure.
 * SetConnectionString has to run before any access, and before a DB instance is created if its
 * con-based methods are used.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Relyon.TDS.BusinessObjects;
using Relyon.TDS.BusinessObjects.Company;
using Relyon.Framework;
using System.Data.Common;
using System.Windows.Forms;

namespace Finacle_Import
{
    /// <summary>
    /// Holds no state besides the two instance fields and the static connection string. Most
    /// con-based methods open con on entry and close it on exit, and opening a connection that is
    /// already open throws, so con has to be closed whenever one of them starts. They cannot be
    /// nested on one instance, except where one finishes before the next opens con.
    /// </summary>
    public class DB
    {
        /// <summary>
        /// Built once, when the instance is created, from whatever connectionString holds at that
        /// moment. Later SetConnectionString calls do not reach it, so an instance created before
        /// the string is set keeps connecting with the empty value.
        /// </summary>
        private SqlConnection con = new SqlConnection(connectionString);
        /// <summary>
        /// Shared by GetCompanyBranch, SaveOltasDetails and GetStates. Its CommandText,
        /// CommandType, parameters and timeout carry over from one of these calls to the next, so
        /// whatever one leaves set, the next one sees unless it sets that property again.
        /// </summary>
        private SqlCommand cmd = new SqlCommand();
        /// <summary>
        /// Static, so a single value serves every DB instance and every static helper. It starts
        /// empty and only SetConnectionString replaces it.
        /// </summary>
        private static string connectionString = "";
        private static readonly string _dataProvider = "System.Data.SqlClient";
        /// <summary>
        /// Provider factory for System.Data.SqlClient. The static helpers use it to create their
        /// connections and data adapters, typed as DbConnection and DbDataAdapter.
        /// </summary>
        private static readonly DbProviderFactory _factory = DbProviderFactories.GetFactory(_dataProvider);

        #region Special Method

        /// <summary>
        /// Replaces the shared static string read by every later static helper call and by any DB
        /// instance created afterwards. The con of an instance that already exists keeps the value
        /// it was built with.
        /// </summary>
        public void SetConnectionString(string con)
        {
            connectionString = con;
        }

        /// <summary>
        /// Copies every row of table into destTableName in a single SqlBulkCopy run and reports the
        /// outcome as a bool. Exceptions are not thrown to the caller: they are shown in a message
        /// box and turned into false.
        /// </summary>
        public bool BulkInsert(DataTable table, string destTableName)
        {
            bool result = false;
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                cn.Open();
                SqlBulkCopy bulk = null;
                DataTableReader reader = null;
                try
                {
                    // An empty table skips the copy entirely and still returns true.
                    if (table.Rows.Count > 0)
                    {
                        // With UseInternalTransaction each batch commits on its own. With a batch
                        // size of 1000, a failure at row 2,500 rolls back only the batch holding
                        // that row, which starts at row 2,001, and rows 1 to 2,000 stay committed.
                        bulk = new SqlBulkCopy(connectionString, SqlBulkCopyOptions.UseInternalTransaction);
                        bulk.BatchSize = 1000;
                        // Allows 900 seconds, that is 15 minutes, before the copy times out.
                        bulk.BulkCopyTimeout = 900;
                        // The name is trimmed and upper-cased, so " abc " targets ABC. No column
                        // mappings are given, so bulk copy matches columns by ordinal position,
                        // and the DataTable's column order must line up with the destination
                        // table's.
                        bulk.DestinationTableName = destTableName.Trim().ToUpper();
                        reader = table.CreateDataReader();
                        bulk.WriteToServer(reader);
                        table = null;
                        reader = null;
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    // Every failure ends here, whether it comes from the connection, the table
                    // name or the data. The caller sees only false, and the full exception text
                    // appears only in the dialog.
                    MessageBox.Show(ex.ToString());
                    result = false;
                }
                finally
                {
                    if (reader != null) { reader = null; }
                    if (bulk != null) { bulk.Close(); }
                    if (cn != null) { cn.Dispose(); }
                }
            }
            return result;
        }      

        /// <summary>
        /// Opens a new connection from the factory and binds cmd to it, replacing any connection
        /// cmd already had. It then runs cmd with a 600-second timeout and returns the first column
        /// of the first row. The using block closes the connection before the value reaches the
        /// caller. An empty result gives null, which Convert.ToInt32 turns into 0 and
        /// Convert.ToString into an empty string.
        /// </summary>
        public static object ExecuteScalar(DbCommand cmd)
        {
            using (DbConnection cn = _factory.CreateConnection())
            {
                cn.ConnectionString = connectionString;
                cmd.Connection = cn;
                cn.Open();
                cmd.CommandTimeout = 600;
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Uses the same connection handling as ExecuteScalar. It returns the row count the server
        /// reports, which is -1 when the procedure suppresses row counts.
        /// </summary>
        public static int ExecuteNonQuery(DbCommand cmd)
        {
            using (DbConnection cn = _factory.CreateConnection())
            {
                cn.ConnectionString = connectionString;
                cmd.Connection = cn;
                cn.Open();
                cmd.CommandTimeout = 600;
                return cmd.ExecuteNonQuery();
            }

        }


        /// <summary>
        /// Fills a new DataSet with every result set cmd returns, one DataTable each, on a fresh
        /// connection with a 600-second timeout. The connection is already open, so Fill leaves it
        /// open and the outer using closes it. Callers read Tables[0], which throws
        /// IndexOutOfRangeException if the procedure returns no result set at all.
        /// </summary>
        public static DataSet GetDataSet(DbCommand cmd)
        {
            using (DbConnection cn = _factory.CreateConnection())
            {
                cn.ConnectionString = connectionString;
                cmd.Connection = cn;
                cn.Open();
                cmd.CommandTimeout = 600;
                using (DbDataAdapter da = _factory.CreateDataAdapter())
                {
                    DataSet ds = new DataSet();
                    da.SelectCommand = cmd;
                    da.Fill(ds);
                    return ds;
                }
            }
        }
        #endregion
        /// <summary>
        /// Reads one branch by ID through the shared cmd and con. If no row comes back, the
        /// CompanyBranch created on the first line is returned with its default values. If several
        /// rows come back, each one replaces the last, so the final row wins.
        /// </summary>
        public CompanyBranch GetCompanyBranch(int branchID)
        {
            CompanyBranch cmpBranch = new CompanyBranch();

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetCompanyBranchByID";
            cmd.Connection = con;
            con.Open();
            // This 900-second timeout stays on the shared cmd afterwards, so a later
            // SaveOltasDetails call runs with it too.
            cmd.CommandTimeout = 900;
            // Parameters are added to the shared cmd field, not to a new command, so earlier ones
            // are cleared first.
            cmd.Parameters.Clear();
            cmd.Parameters.Add(new SqlParameter("@BRANCHID", branchID));
            SqlDataReader dr = cmd.ExecuteReader();
            if (dr != null)
            {
                while (dr.Read())
                {
                    cmpBranch = new CompanyBranch();
                    cmpBranch.ID = Convert.ToInt32(dr["BRANCHID"]);
                    // A NULL parent ID becomes -1. BRANCHID, BASEID, ISZORO and NOCHALLANPAY have
                    // no null check, so a NULL in any of them makes Convert throw
                    // InvalidCastException. The string columns turn NULL into an empty string.
                    cmpBranch.ParentID = dr["PARENTBRANCHID"] != DBNull.Value ? Convert.ToInt32(dr["PARENTBRANCHID"]) : -1;
                    cmpBranch.Name = dr["BRANCHNAME"].ToString();
                    cmpBranch.Code = dr["BRANCHCODE"].ToString();
                    cmpBranch.BaseID = Convert.ToInt32(dr["BASEID"]);
                    cmpBranch.ParentBaseID = Convert.ToString(dr["PARENTBASEID"]);
                    cmpBranch.ParentBranchName = Convert.ToString(dr["PARENTBRANCHNAME"]);
                    cmpBranch.ParentBranchCode = Convert.ToString(dr["PARENTBRANCHCODE"]);
                    cmpBranch.IsZonalOffice = Convert.ToBoolean(dr["ISZORO"]);
                    cmpBranch.ExcludeChallanPay = Convert.ToBoolean(dr["NOCHALLANPAY"]);
                }
            }

            if (dr != null)
            {
                dr.Close();
            }

            con.Close();
            return cmpBranch;
        }

        /// <summary>
        /// Sends details as the only parameter to the save procedure, using the shared cmd and con.
        /// No timeout is set here, so the call runs with whatever CommandTimeout the shared cmd
        /// holds: 900 seconds after a GetCompanyBranch call, otherwise the SqlCommand default of 30
        /// seconds.
        /// </summary>
        public void SaveOltasDetails(string details)
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_SaveOltasDetails";
            cmd.Connection = con;
            con.Open();
            cmd.Parameters.Clear();
            cmd.Parameters.Add(new SqlParameter("@DETAILS", details));
            cmd.ExecuteNonQuery();
            con.Close();
        }

        /// <summary>
        /// Maps STATEID, STATENAME and EPAYSTATE of each row into a State object. The list keeps
        /// the order in which the procedure returns the rows and is empty when there are none.
        /// </summary>
        public List<State> GetStates()
        {
            List<State> stateList = new List<State>();

            con.Open();
            cmd.Connection = con;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetStates";
            SqlDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                stateList.Add
                (
                    new State()
                    {
                        StateID = Convert.ToInt32(dr["STATEID"]),
                        StateName = Convert.ToString(dr["STATENAME"]),
                        EPayStateName = Convert.ToString(dr["EPAYSTATE"])
                    }
                );
            }

            if (dr != null) dr.Close();
            dr.Dispose();
            cmd.Dispose();
            con.Close();
            return stateList;
        }

        /// <summary>
        /// Does not open con. SqlDataAdapter.Fill opens a closed connection itself and closes it
        /// again after filling, so con is left closed. The local cmd hides the shared field, so the
        /// shared command is not changed by this call.
        /// </summary>
        public DataTable GetFinacleBranches(int month)
        {
            DataTable dt = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_GetFinacleBranches";
            cmd.CommandTimeout = 900;
            cmd.Parameters.Add("@MONTH", SqlDbType.Int).Value = month;

            SqlDataAdapter da = new SqlDataAdapter(cmd);
            da.Fill(dt);
            return dt;
        }


        /// <summary>
        /// Returns the first column of the first row as one string, exactly as the procedure
        /// produces it. No row, or a NULL value, yields an empty string through Convert.ToString.
        /// </summary>
        public string GetBranchCodes()
        {
            con.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetBranchCodes";
            cmd.CommandTimeout = 900;
            string codes = Convert.ToString(cmd.ExecuteScalar());
            con.Close();
            return codes;
        }

        /// <summary>
        /// Same shape as GetBranchCodes but calls a different procedure. An empty result again
        /// gives an empty string.
        /// </summary>
        public string GetDeductorBranches()
        {
            con.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetDeductorBranches";
            cmd.CommandTimeout = 900;
            string codes = Convert.ToString(cmd.ExecuteScalar());
            con.Close();
            return codes;
        }
        #region Deductee
        /// <summary>
        /// Loads the stored rows for the given branch codes into a new DataTable, passing
        /// IsDeductee as a bit. Fill finds con already open and leaves it open, which is why con is
        /// closed explicitly afterwards. UpdateDedutceesDetail calls this with true to get its
        /// destination rows.
        /// </summary>
        public DataTable GetAllBranchesNonEmployee(string branchCodes, bool IsDeductee)
        {
            DataTable dtExistingDeductees = new DataTable();


            con.Open();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllDeductee";
            cmdLocal.CommandTimeout = 900;

            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            cmdLocal.Parameters.Add(new SqlParameter("@ISDEDUCTEE", IsDeductee));
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtExistingDeductees);
            con.Close();

            return dtExistingDeductees;

        }

        /// <summary>
        /// Works like GetAllBranchesNonEmployee but also filters by a PAN string. branchCodes and
        /// pan are passed on unchanged, so they must already be in whatever format the procedure
        /// expects.
        /// </summary>
        public DataTable GetAllDeducteeBasedOnPanAndBranch(string branchCodes, string pan, bool IsDeductee)
        {
            DataTable dtExistingDeductees = new DataTable();


            con.Open();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllDeducteeBasedOnPanAndBranch";
            cmdLocal.CommandTimeout = 900;

            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            cmdLocal.Parameters.Add(new SqlParameter("@PANSTRING", pan));
            cmdLocal.Parameters.Add(new SqlParameter("@ISDEDUCTEE", IsDeductee));
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtExistingDeductees);
            con.Close();

            return dtExistingDeductees;

        }



        /// <summary>
        /// Loads PAN reference rows for every branch; the procedure takes no filter parameter.
        /// </summary>
        public DataTable GetAllBranchesPanrefernces()
        {
            con.Open();
            DataTable dtPanReference = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GETAllPanReference";
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtPanReference);
            con.Close();
            return dtPanReference;
        }

        /// <summary>
        /// Same as GetAllBranchesPanrefernces but limited to branchCodes. con is opened after the
        /// command is built, which does not change the result, because nothing runs on the server
        /// until Fill.
        /// </summary>
        public DataTable GetAllBranchesPanreferncesBasedOnBranch(string branchCodes)
        {
            DataTable dtPanReference = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GETAllPanReferenceBasedOnBranch";
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            con.Open();
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtPanReference);
            con.Close();
            return dtPanReference;
        }

        /// <summary>
        /// Sends a started or finished flag, together with the name of the current database, to the
        /// logging procedure.
        /// </summary>
        public void AlterDataBaseLog(bool IsStarted)
        {
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandText = "USP_TDS_AlterDataBase";
            cmdLocal.CommandType = CommandType.StoredProcedure;
            con.Open();
            cmdLocal.CommandTimeout = 900;
            // Read after Open, so it names the database the open connection is actually using.
            // Before Open, the property only repeats the initial catalog from the connection
            // string.
            string dtabase = cmdLocal.Connection.Database;
            cmdLocal.Parameters.Add(new SqlParameter("@ISSTARTED", IsStarted));
            cmdLocal.Parameters.Add(new SqlParameter("@DATABASE", dtabase));
            cmdLocal.ExecuteNonQuery();
            con.Close();
        }

        /// <summary>
        /// Loads serial-number rows for the given branch codes. The string is passed through as one
        /// parameter.
        /// </summary>
        public DataTable GetAllBranchesSnos(string branchCodes)
        {
            DataTable dtSerialNos = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllSerailNo";
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            con.Open();
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtSerialNos);
            con.Close();
            return dtSerialNos;
        }


        /// <summary>
        /// Same as GetAllBranchesSnos, additionally filtered by panString.
        /// </summary>
        public DataTable GetAllSerailNoBasedOnPanAndBranch(string branchCodes, string panString)
        {
            DataTable dtSerialNos = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllSerailNoBasedOnPanAndBranch";
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            cmdLocal.Parameters.Add(new SqlParameter("@PANSTRING", panString));
            con.Open();
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtSerialNos);
            con.Close();
            return dtSerialNos;
        }


        /// <summary>
        /// Loads deductee detail rows for branchCodes. This uses a different procedure from
        /// GetDeducteeDetails, whose table is the one UpdateDedutceesRefNo writes back.
        /// </summary>
        public DataTable GetDeducteeDetail(string branchCodes)
        {
            DataTable dtDeducteeDetail = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllDeducteDetail";
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            con.Open();
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtDeducteeDetail);
            con.Close();
            return dtDeducteeDetail;
        }


        /// <summary>
        /// Its rows are the destination table of UpdateDedutceesRefNo, so they must include the
        /// DEDUCTEENAME, PAN, BRANCHCODE and REFERENCENO columns that method reads and writes.
        /// </summary>
        public DataTable GetDeducteeDetails(string branchCodes)
        {
            DataTable dtDeducteeDetails = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllDeducteeDet";
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            con.Open();
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtDeducteeDetails);
            con.Close();
            return dtDeducteeDetails;
        }

        public DataTable GetAllBranchesDeductionSnos(int quarter, string branchCodes, string formID)
        {
            DataTable dtDeductionSnos = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllDeductionSerialNo";
            cmdLocal.CommandTimeout = 900;
            con.Open();
            cmdLocal.Parameters.Add("@QUARTER", SqlDbType.Int).Value = quarter;
            cmdLocal.Parameters.Add("@FORMID", SqlDbType.VarChar).Value = formID;
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtDeductionSnos);
            con.Close();
            return dtDeductionSnos;
        }


        public DataTable GetDeductionSnosBranchWise(int quarter, string branchIDs)
        {
            DataTable dtDeductionSnos = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetMaxDeductionSerialNoBranchWise";
            cmdLocal.CommandTimeout = 900;
            con.Open();
            cmdLocal.Parameters.Add("@QUARTER", SqlDbType.Int).Value = quarter;
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHID", branchIDs));
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtDeductionSnos);
            con.Close();
            return dtDeductionSnos;
        }

        /// <summary>
        /// Copies reference numbers from sourceTable onto the stored deductee rows of the same
        /// branches, then writes the changed rows back. Any exception returns false. No transaction
        /// is used, so rows the adapter sent before a failure stay updated.
        /// </summary>
        public bool UpdateDedutceesRefNo(DataTable sourceTable, string branchCodes)
        {
            bool retValue = true;
            try
            {


                // Loaded first, while con is still closed: GetDeducteeDetails opens and closes con
                // itself, and con can only be opened again below after it returns.
                DataTable dtDestination = GetDeducteeDetails(branchCodes);
                SqlDataAdapter updateAdapter = new SqlDataAdapter();
                SqlCommand UpdateCommand = new SqlCommand();
                UpdateCommand.Connection = con;
                con.Open();
                UpdateCommand.CommandText = "USP_TDS_UpdateExistingDeducteesRefNos";
                UpdateCommand.CommandType = CommandType.StoredProcedure;
                // Only an update command is set. dtDestination holds only rows loaded by Fill and
                // changed below, so modified rows are the only kind Update meets. Rows that match
                // no source row stay Unchanged and are not sent.
                updateAdapter.UpdateCommand = UpdateCommand;
                System.Data.SqlClient.SqlParameter spDeducteeName = updateAdapter.UpdateCommand.Parameters.Add("@DEDUCTEENAME", System.Data.SqlDbType.VarChar);
                spDeducteeName.SourceColumn = "DEDUCTEENAME";
                System.Data.SqlClient.SqlParameter spPan = updateAdapter.UpdateCommand.Parameters.Add("@PAN", System.Data.SqlDbType.VarChar);
                spPan.SourceColumn = "PAN";
                System.Data.SqlClient.SqlParameter spBranchCode = updateAdapter.UpdateCommand.Parameters.Add("@BRANCHCODE", System.Data.SqlDbType.VarChar);
                spBranchCode.SourceColumn = "BRANCHCODE";
                System.Data.SqlClient.SqlParameter spRefrenceNo = updateAdapter.UpdateCommand.Parameters.Add("@REFERENCENO", System.Data.SqlDbType.VarChar);
                spRefrenceNo.SourceColumn = "REFERENCENO";
                // Name, PAN and branch code are sent as the values loaded from the database, so
                // the procedure can locate the row by them. REFERENCENO goes as its new current
                // value.
                spDeducteeName.SourceVersion = DataRowVersion.Original;
                spPan.SourceVersion = DataRowVersion.Original;
                spBranchCode.SourceVersion = DataRowVersion.Original;

                // This is a nested scan: 500 source rows against 2,000 stored rows means up to
                // 1,000,000 comparisons. break stops at the first stored row that matches, so a
                // duplicate further down keeps its old reference number.
                foreach (DataRow srcRow in sourceTable.Rows)
                {
                    foreach (DataRow row in dtDestination.Rows)
                    {
                        // Name and PAN are compared ignoring case and surrounding spaces, so " abc
                        // " matches "ABC". Branch codes must match exactly, including case and
                        // spaces.
                        if (Convert.ToString(srcRow["DEDUCTEENAME"]).Trim().ToUpper() == Convert.ToString(row["DEDUCTEENAME"]).Trim().ToUpper()
                            && Convert.ToString(srcRow["PAN"]).Trim().ToUpper() == Convert.ToString(row["PAN"]).Trim().ToUpper()
                            && Convert.ToString(srcRow["BRANCHCODE"]) == Convert.ToString(row["BRANCHCODE"]))
                        {
                            row["REFERENCENO"] = Convert.ToString(srcRow["REFERENCENO"]);
                            break;
                        }
                    }
                }

                // The update procedure is called once for each modified row, and each call commits
                // on its own.
                updateAdapter.Update(dtDestination);
            }
            catch (Exception)
            {
                retValue = false;
            }
            finally
            {
                con.Close();
            }
            return retValue;
        }

        /// <summary>
        /// Copies name, PAN, PAN reference, four address lines, state and pincode from sourceTable
        /// onto stored deductee rows matched by branch code and reference number. It then writes
        /// every changed row through the update procedure. Any exception returns false, and with no
        /// transaction, rows already sent stay changed.
        /// </summary>
        public bool UpdateDedutceesDetail(DataTable sourceTable, string branchCodes)
        {
            bool retValue = true;
            try
            {


                // Loaded before con is opened below, because GetAllBranchesNonEmployee opens and
                // closes con itself.
                DataTable dtDestination = GetAllBranchesNonEmployee(branchCodes, true);
                SqlDataAdapter updateAdapter = new SqlDataAdapter();
                SqlCommand UpdateCommand = new SqlCommand();
                UpdateCommand.Connection = con;
                con.Open();
                UpdateCommand.CommandText = "USP_TDS_UpdateExistingDeducteesDetail";
                UpdateCommand.CommandType = CommandType.StoredProcedure;
                updateAdapter.UpdateCommand = UpdateCommand;
                System.Data.SqlClient.SqlParameter spBranchCode = updateAdapter.UpdateCommand.Parameters.Add("@BRANCHCODE", System.Data.SqlDbType.VarChar);
                spBranchCode.SourceColumn = "BRANCHCODE";
                System.Data.SqlClient.SqlParameter spRefrenceNo = updateAdapter.UpdateCommand.Parameters.Add("@REFERENCENO", System.Data.SqlDbType.VarChar);
                spRefrenceNo.SourceColumn = "REFERENCENO";
                System.Data.SqlClient.SqlParameter spDeducteeName = updateAdapter.UpdateCommand.Parameters.Add("@NAME", System.Data.SqlDbType.VarChar);
                spDeducteeName.SourceColumn = "DEDUCTEENAME";
                System.Data.SqlClient.SqlParameter spPan = updateAdapter.UpdateCommand.Parameters.Add("@PAN", System.Data.SqlDbType.VarChar);
                spPan.SourceColumn = "PAN";
                System.Data.SqlClient.SqlParameter spPanRef = updateAdapter.UpdateCommand.Parameters.Add("@PANREFERENCE", System.Data.SqlDbType.VarChar);
                spPanRef.SourceColumn = "PANREFERENCE";
                System.Data.SqlClient.SqlParameter spAddress1 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS1", System.Data.SqlDbType.VarChar);
                spAddress1.SourceColumn = "ADDRESS1";
                System.Data.SqlClient.SqlParameter spAddress2 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS2", System.Data.SqlDbType.VarChar);
                spAddress2.SourceColumn = "ADDRESS2";
                System.Data.SqlClient.SqlParameter spAddress3 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS3", System.Data.SqlDbType.VarChar);
                spAddress3.SourceColumn = "ADDRESS3";
                System.Data.SqlClient.SqlParameter spAddress4 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS4", System.Data.SqlDbType.VarChar);
                spAddress4.SourceColumn = "ADDRESS4";
                System.Data.SqlClient.SqlParameter spStateID = updateAdapter.UpdateCommand.Parameters.Add("@STATEID", System.Data.SqlDbType.Int);
                spStateID.SourceColumn = "STATEID";
                System.Data.SqlClient.SqlParameter spPincode = updateAdapter.UpdateCommand.Parameters.Add("@PINCODE", System.Data.SqlDbType.VarChar);
                spPincode.SourceColumn = "PINCODE";

                spBranchCode.SourceColumn = "BRANCHCODE";
                // Branch code and reference number are the match keys, so they are sent as the
                // values originally loaded. All other parameters carry the current, copied values.
                spBranchCode.SourceVersion = DataRowVersion.Original;
                spRefrenceNo.SourceColumn = "REFERENCENO";
                spRefrenceNo.SourceVersion = DataRowVersion.Original;

                foreach (DataRow sourceRow in sourceTable.Rows)
                {
                    foreach (DataRow destRow in dtDestination.Rows)
                    {
                        // Both keys are compared as exact strings, with no trimming and no case
                        // folding. This differs from the name and PAN match in
                        // UpdateDedutceesRefNo.
                        if (Convert.ToString(sourceRow["BRANCHCODE"]) == Convert.ToString(destRow["BRANCHCODE"])
                            && Convert.ToString(sourceRow["REFERENCENO"]) == Convert.ToString(destRow["REFERENCENO"]))
                        {
                            destRow["DEDUCTEENAME"] = Convert.ToString(sourceRow["DEDUCTEENAME"]);
                            destRow["PAN"] = Convert.ToString(sourceRow["PAN"]);
                            destRow["PANREFERENCE"] = Convert.ToString(sourceRow["PANREFERENCE"]);
                            destRow["ADDRESS1"] = Convert.ToString(sourceRow["ADDRESS1"]);
                            destRow["ADDRESS2"] = Convert.ToString(sourceRow["ADDRESS2"]);
                            destRow["ADDRESS3"] = Convert.ToString(sourceRow["ADDRESS3"]);
                            destRow["ADDRESS4"] = Convert.ToString(sourceRow["ADDRESS4"]);
                            // STATEID is assigned as a string. If the loaded column is numeric, a
                            // non-numeric value makes this assignment throw, which ends the call
                            // with false before anything is written.
                            destRow["STATEID"] = Convert.ToString(sourceRow["STATEID"]);
                            destRow["PINCODE"] = Convert.ToString(sourceRow["PINCODE"]);
                            break;
                        }
                    }
                }

                updateAdapter.Update(dtDestination);
            }
            catch (Exception)
            {
                retValue = false;
            }
            finally
            {
                con.Close();
            }
            return retValue;
        }

        #endregion

        #region EMployee

        /// <summary>
        /// Loads all company branch rows into a DataTable; the procedure takes no parameters.
        /// </summary>
        public DataTable GetAllCompanyBranchDetails()
        {
            DataTable dtCompanyBranches = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllCompanyBranch";
            cmdLocal.CommandTimeout = 900;
            con.Open();
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtCompanyBranches);
            con.Close();
            return dtCompanyBranches;
        }

        public DataTable GetAllEmployeeDetail(bool value, string branchIDs)
        {
            DataTable dtEmployeeDetail = new DataTable();
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllEmployeeDetail";
            cmdLocal.CommandTimeout = 900;
            cmdLocal.Parameters.Add(new SqlParameter("@VALUE", value));
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHID", branchIDs));
            con.Open();
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtEmployeeDetail);
            con.Close();
            return dtEmployeeDetail;

        }

        /// <summary>
        /// Loads the PAN reference rows the procedure returns for the given branch IDs, passed as
        /// one string.
        /// </summary>
        public DataTable GetEmployeeMaxPanReference(string branchIDs)
        {
            DataTable dtEmployeeReferenece = new DataTable();

            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetEmployeeMaxPanReference";
            cmdLocal.CommandTimeout = 900;
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHID", branchIDs));
            con.Open();
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtEmployeeReferenece);
            con.Close();

            return dtEmployeeReferenece;
        }

        /// <summary>
        /// Loads the serial-number rows the procedure returns for the given branch IDs.
        /// </summary>
        public DataTable GetAllEmployeeSnos(string branchIDs)
        {
            DataTable dtSerialNos = new DataTable();

            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetMaxEmpSerailNo";
            cmdLocal.Parameters.Add(new SqlParameter("@BRANCHID", branchIDs));
            con.Open();
            cmdLocal.CommandTimeout = 900;
            SqlDataAdapter da = new SqlDataAdapter(cmdLocal);
            da.Fill(dtSerialNos);
            con.Close();

            return dtSerialNos;
        }

        /// <summary>
        /// Reads all tax sections into TaxSections objects. FORMID is converted to an int and cast
        /// to FormType, and C# accepts any int in that cast, so an ID with no matching member still
        /// produces a value instead of an error.
        /// </summary>
        public List<TaxSections> GetTaxSections()
        {
            List<TaxSections> taxSectionList = new List<TaxSections>();

            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetAllTaxSections";
            cmdLocal.CommandTimeout = 900;
            con.Open();
            DbDataReader dr = cmdLocal.ExecuteReader();

            if (dr != null)
            {

                while (dr.Read())
                {
                    taxSectionList.Add(new TaxSections()
                    {
                        SectionId = Common.ConvertToInt(dr["SECTIONID"]),
                        TaxName = Common.ConvertToString(dr["TAXNAME"]),
                        FormType = (FormType)Common.ConvertToInt(dr["FORMID"]),
                        FlatValue = Common.ConvertToString(dr["FLATVALUE"]),
                        SectionName = Common.ConvertToString(dr["SECTIONNAME"])
                    });
                }
            }
            // cmdLocal is disposed only when the reader exists, but con is closed in every case
            // that reaches this point.
            if (dr != null)
            {
                dr.Close();
                cmdLocal.Dispose();
            }
            con.Close();
            return taxSectionList;
        }

        /// <summary>
        /// Copies personal, address and employment fields from sourceTable onto stored employee
        /// rows matched by branch ID and deductee ID. It then writes the changed rows through the
        /// update procedure. Any exception returns false, and with no transaction, rows already
        /// sent stay changed.
        /// </summary>
        public bool UpdateExistingEmployeeDetails(DataTable sourceTable, string branchIDs)
        {
            bool retValue = true;
            try
            {


                // Read while con is still closed: GetAllEmployeeDetail opens and closes con, and
                // con is opened again only after it returns.
                DataTable dtDestination = GetAllEmployeeDetail(true, branchIDs);
                SqlDataAdapter updateAdapter = new SqlDataAdapter();
                SqlCommand UpdateCommand = new SqlCommand();
                UpdateCommand.Connection = con;
                con.Open();
                UpdateCommand.CommandText = "USP_TDS_UpdateExistingEmployeeDetails";
                UpdateCommand.CommandType = CommandType.StoredProcedure;
                updateAdapter.UpdateCommand = UpdateCommand;
                System.Data.SqlClient.SqlParameter spName = updateAdapter.UpdateCommand.Parameters.Add("@NAME", System.Data.SqlDbType.VarChar);
                spName.SourceColumn = "DEDUCTEENAME";
                System.Data.SqlClient.SqlParameter spPan = updateAdapter.UpdateCommand.Parameters.Add("@PAN", System.Data.SqlDbType.VarChar);
                spPan.SourceColumn = "PAN";
                System.Data.SqlClient.SqlParameter spAddress1 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS1", System.Data.SqlDbType.VarChar);
                spAddress1.SourceColumn = "ADDRESS1";
                System.Data.SqlClient.SqlParameter spAddress2 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS2", System.Data.SqlDbType.VarChar);
                spAddress2.SourceColumn = "ADDRESS2";
                System.Data.SqlClient.SqlParameter spAddress3 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS3", System.Data.SqlDbType.VarChar);
                spAddress3.SourceColumn = "ADDRESS3";
                System.Data.SqlClient.SqlParameter spAddress4 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS4", System.Data.SqlDbType.VarChar);
                spAddress4.SourceColumn = "ADDRESS4";
                System.Data.SqlClient.SqlParameter spAddress5 = updateAdapter.UpdateCommand.Parameters.Add("@ADDRESS5", System.Data.SqlDbType.VarChar);
                spAddress5.SourceColumn = "ADDRESS5";
                System.Data.SqlClient.SqlParameter spPincode = updateAdapter.UpdateCommand.Parameters.Add("@PINCODE", System.Data.SqlDbType.VarChar);
                spPincode.SourceColumn = "PINCODE";
                System.Data.SqlClient.SqlParameter spStateID = updateAdapter.UpdateCommand.Parameters.Add("@STATEID", System.Data.SqlDbType.Int);
                spStateID.SourceColumn = "STATEID";
                System.Data.SqlClient.SqlParameter spEmpFromDate = updateAdapter.UpdateCommand.Parameters.Add("@EMPFROMDATE", System.Data.SqlDbType.DateTime);
                spEmpFromDate.SourceColumn = "EMPLOYMENTFROM";
                System.Data.SqlClient.SqlParameter spEmpToDate = updateAdapter.UpdateCommand.Parameters.Add("@EMPTODATE", System.Data.SqlDbType.DateTime);
                spEmpToDate.SourceColumn = "EMPLOYMENTTO";
                System.Data.SqlClient.SqlParameter spSex = updateAdapter.UpdateCommand.Parameters.Add("@GENDER", System.Data.SqlDbType.Int);
                spSex.SourceColumn = "GENDER";
                System.Data.SqlClient.SqlParameter SpSeniorCitizen = updateAdapter.UpdateCommand.Parameters.Add("@SENIORCITIZEN", System.Data.SqlDbType.Int);
                SpSeniorCitizen.SourceColumn = "ISSENIORCITIZEN";
                System.Data.SqlClient.SqlParameter spDeducteeID = updateAdapter.UpdateCommand.Parameters.Add("@DEDUCTEEID", System.Data.SqlDbType.Int);
                spDeducteeID.SourceColumn = "DEDUCTEEID";
                System.Data.SqlClient.SqlParameter spBranchID = updateAdapter.UpdateCommand.Parameters.Add("@BRANCHID", System.Data.SqlDbType.Int);
                spBranchID.SourceColumn = "BRANCHID";

                // Deductee ID and branch ID are sent as the loaded values and identify the row.
                // Every other parameter sends the current, copied value.
                spDeducteeID.SourceVersion = DataRowVersion.Original;
                spBranchID.SourceVersion = DataRowVersion.Original;



                foreach (DataRow srcRow in sourceTable.Rows)
                {
                    foreach (DataRow destRow in dtDestination.Rows)
                    {
                        // Both IDs are converted to int. A NULL or non-numeric ID in either table
                        // throws, which ends the call with false before Update runs, so nothing is
                        // written.
                        if (Convert.ToInt32(srcRow["BRANCHID"]) == Convert.ToInt32(destRow["BRANCHID"]) &&
                            Convert.ToInt32(srcRow["DEDUCTEEID"]) == Convert.ToInt32(destRow["DEDUCTEEID"]))
                        {
                            destRow["DEDUCTEENAME"] = Convert.ToString(srcRow["DEDUCTEENAME"]);
                            destRow["PAN"] = Convert.ToString(srcRow["PAN"]);
                            destRow["ADDRESS1"] = Convert.ToString(srcRow["ADDRESS1"]);
                            destRow["ADDRESS2"] = Convert.ToString(srcRow["ADDRESS2"]);
                            destRow["ADDRESS3"] = Convert.ToString(srcRow["ADDRESS3"]);
                            destRow["ADDRESS4"] = Convert.ToString(srcRow["ADDRESS4"]);
                            // The source's CITY column is stored as ADDRESS5, and EmpFromDate,
                            // EmpToDate and SeniorCitizen feed EMPLOYMENTFROM, EMPLOYMENTTO and
                            // ISSENIORCITIZEN.
                            destRow["ADDRESS5"] = Convert.ToString(srcRow["CITY"]);
                            destRow["STATEID"] = Convert.ToInt32(srcRow["STATEID"]);
                            destRow["PINCODE"] = Convert.ToString(srcRow["PINCODE"]);
                            // Convert.ToDateTime throws on DBNull, so a matched employee with no
                            // from date or no to date fails the whole call before anything is
                            // written.
                            destRow["EMPLOYMENTFROM"] = Convert.ToDateTime(srcRow["EmpFromDate"]);
                            destRow["EMPLOYMENTTO"] = Convert.ToDateTime(srcRow["EmpToDate"]);
                            destRow["ISSENIORCITIZEN"] = Convert.ToInt32(srcRow["SeniorCitizen"]);
                            destRow["GENDER"] = Convert.ToInt32(srcRow["GENDER"]);
                            break;
                        }
                    }
                }

                updateAdapter.Update(dtDestination);

            }
            catch (Exception)
            {
                retValue = false;
            }
            finally
            {
                con.Close();
            }

            return retValue;
        }
        #endregion

        #region SALARY


        /// <summary>
        /// Reads through GetDataReader, which ties the connection to the reader. Closing the reader
        /// here is what closes that connection.
        /// </summary>
        public List<CountryCode> GetAllBankCountryCode()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetAllBankCountryCode";
            DbDataReader dr = GetDataReader(cmd);
            List<CountryCode> countryList = GetBankCountryCodeCollection(dr);

            if (dr != null)
            {
                dr.Close();
                dr.Dispose();
            }
            cmd.Dispose();
            return countryList;
        }

        /// <summary>
        /// Reads until the reader is exhausted, creating one CountryCode per row. The reader is
        /// left at its end and still open, for the caller to close.
        /// </summary>
        public List<CountryCode> GetBankCountryCodeCollection(DbDataReader dr)
        {
            List<CountryCode> CountryCodeList = new List<CountryCode>();
            while (dr.Read())
            {
                CountryCodeList.Add(GetBankCountryFromReader(dr));
            }
            return CountryCodeList;
        }

        /// <summary>
        /// Converts only the current row. A NULL in either ID column throws InvalidCastException,
        /// while a NULL code or name gives an empty string.
        /// </summary>
        public CountryCode GetBankCountryFromReader(DbDataReader dr)
        {
            return new CountryCode()
            {
                BankCountryID = Convert.ToInt32(dr["BANKCOUNTRYID"]),
                CountryID = Convert.ToInt32(dr["COUNTRYID"]),
                BankCountryCode = Convert.ToString(dr["BANKCOUNTRYCODE"]),
                BankCountryName = Convert.ToString(dr["BANKCOUNTRYNAME"])
            };
        }

        /// <summary>
        /// Opens a new connection and returns a reader over cmd with
        /// CommandBehavior.CloseConnection, so the connection closes when the reader is closed. The
        /// caller owns the reader and must close it to release the connection. The timeout here is
        /// 180 seconds, shorter than the 600 seconds of the other static helpers.
        /// </summary>
        public static DbDataReader GetDataReader(DbCommand cmd)
        {
            DbConnection cn = _factory.CreateConnection();
            cn.ConnectionString = connectionString;
            cmd.Connection = cn;
            cn.Open();
            cmd.CommandTimeout = 180;
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// Returns the procedure's scalar result through Common.ConvertToInt, on con, with a
        /// 900-second timeout.
        /// </summary>
        public int GetMaxDeductionID()
        {
            int retValue;

            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;

            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_GetMaxDeductionID";
            cmdLocal.CommandTimeout = 900;
            con.Open();
            retValue = Common.ConvertToInt(cmdLocal.ExecuteScalar());
            con.Close();
            return retValue;
        }


        public bool DeletePartiallyImportedData(bool IsTermDeposit, int deductionID, int monthID)
        {
            bool retValue = false;
            SqlCommand cmdLocal = new SqlCommand();
            cmdLocal.Connection = con;
            cmdLocal.CommandType = CommandType.StoredProcedure;
            cmdLocal.CommandText = "USP_TDS_DeletePartiallyImportedData";
            cmdLocal.Parameters.Add("@ISTD", SqlDbType.Bit).Value = IsTermDeposit;
            cmdLocal.Parameters.Add("@DEDUCTIONID", SqlDbType.Int).Value = deductionID;
            cmdLocal.Parameters.Add("@MONTHID", SqlDbType.Int).Value = monthID;
            cmdLocal.CommandTimeout = 900;
            con.Open();
            retValue = cmdLocal.ExecuteNonQuery() > 0;
            con.Close();

            return retValue;
        }

        /// <summary>
        /// Returns null only if the reader is null; an empty result gives an empty list.
        /// </summary>
        public List<CompanyBranch> GetCompanyBranchesDetail()
        {
            List<CompanyBranch> cmpBranches = null;

            DbCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetCompanyBranch";
            DbDataReader rdr = GetDataReader(cmd);
            cmpBranches = GetCompanyBranchesFromReader(rdr);
            if (rdr != null)
            {
                rdr.Close();
                rdr.Dispose();
            }
            cmd.Dispose();
            return cmpBranches;
        }

        /// <summary>
        /// Same as GetCompanyBranchesDetail but calls a different procedure, and also fills in the
        /// parent branch code.
        /// </summary>
        public List<CompanyBranch> GetCompanyBranchesDetailWithParent()
        {
            List<CompanyBranch> cmpBranches = null;

            DbCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GETCOMPANYBRANCHWITHPARENTCODE";
            DbDataReader rdr = GetDataReader(cmd);
            cmpBranches = GetCompanyBranchesWithParentFromReader(rdr);
            if (rdr != null)
            {
                rdr.Close();
                rdr.Dispose();
            }
            cmd.Dispose();
            return cmpBranches;
        }

        /// <summary>
        /// Maps each row much like GetCompanyBranch, but also reads EMAILADDRESS and leaves the
        /// parent name and code unset. A NULL parent ID becomes -1.
        /// </summary>
        protected List<CompanyBranch> GetCompanyBranchesFromReader(DbDataReader reader)
        {
            List<CompanyBranch> cmpBranches = null;
            if (reader != null)
            {
                cmpBranches = new List<CompanyBranch>();
                while (reader.Read())
                {
                    CompanyBranch branch = new CompanyBranch()
                    {
                        ID = Convert.ToInt32(reader["BRANCHID"]),
                        Name = reader["BRANCHNAME"].ToString(),
                        BaseID = Convert.ToInt32(reader["BASEID"]),
                        ParentBaseID = Convert.ToString(reader["PARENTBASEID"]),
                        Code = reader["BRANCHCODE"].ToString(),
                        ParentID = reader["PARENTBRANCHID"] != DBNull.Value ? Convert.ToInt32(reader["PARENTBRANCHID"]) : -1,
                        IsZonalOffice = Convert.ToBoolean(reader["ISZORO"]),
                        ExcludeChallanPay = Convert.ToBoolean(reader["NOCHALLANPAY"]),
                        EmailAddress = Convert.ToString(reader["EMAILADDRESS"])
                    };
                    cmpBranches.Add(branch);
                }
            }
            return cmpBranches;
        }

        /// <summary>
        /// Identical to GetCompanyBranchesFromReader except that PARENTBRANCHCODE is also read. The
        /// procedure must return that column, or the reader's indexer throws.
        /// </summary>
        protected List<CompanyBranch> GetCompanyBranchesWithParentFromReader(DbDataReader reader)
        {
            List<CompanyBranch> cmpBranches = null;
            if (reader != null)
            {
                cmpBranches = new List<CompanyBranch>();
                while (reader.Read())
                {
                    CompanyBranch branch = new CompanyBranch()
                    {
                        ID = Convert.ToInt32(reader["BRANCHID"]),
                        Name = reader["BRANCHNAME"].ToString(),
                        BaseID = Convert.ToInt32(reader["BASEID"]),
                        ParentBaseID = Convert.ToString(reader["PARENTBASEID"]),
                        Code = reader["BRANCHCODE"].ToString(),
                        ParentID = reader["PARENTBRANCHID"] != DBNull.Value ? Convert.ToInt32(reader["PARENTBRANCHID"]) : -1,
                        IsZonalOffice = Convert.ToBoolean(reader["ISZORO"]),
                        ExcludeChallanPay = Convert.ToBoolean(reader["NOCHALLANPAY"]),
                        EmailAddress = Convert.ToString(reader["EMAILADDRESS"]),
                        ParentBranchCode = Convert.ToString(reader["PARENTBRANCHCODE"])
                    };
                    cmpBranches.Add(branch);
                }
            }
            return cmpBranches;
        }




        /// <summary>
        /// Returns the procedure's scalar result as an int. No row gives 0, through the null path
        /// of Convert.ToInt32, while a NULL value throws.
        /// </summary>
        public int CheckBasicDetailForImport(int BranchID, int Quarter, int FormType)
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_CheckBasicDetailForImport"))
            {
                cmd.Parameters.Add(new SqlParameter("@BRANCHID", BranchID));
                cmd.Parameters.Add(new SqlParameter("@QUARTER", Quarter));
                cmd.Parameters.Add(new SqlParameter("@FORMTYPE", FormType));
                cmd.CommandType = CommandType.StoredProcedure;
                return Convert.ToInt32(ExecuteScalar(cmd));
            }
        }

        /// <summary>
        /// An empty string comes back both when there is no row and when the value is NULL, so the
        /// two cases cannot be told apart.
        /// </summary>
        public string CheckUniqueIDNumber(string UniqueIDNumber, int FormType)
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_CheckUniqueIDNumber"))
            {
                cmd.Parameters.Add(new SqlParameter("@UNIQUEIDNUMBER", UniqueIDNumber));
                cmd.Parameters.Add(new SqlParameter("@FORMTYPE", FormType));
                cmd.CommandType = CommandType.StoredProcedure;
                return Convert.ToString(ExecuteScalar(cmd));
            }
        }

        /// <summary>
        /// Returns only the first result set; any later result sets are filled into the DataSet but
        /// then dropped.
        /// </summary>
        public DataTable GetDeductorTan(int Branchid, int Quarter)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GETDEDUCTORTANFORQUARTER";
            cmd.Parameters.Add(new SqlParameter("@BRANCHID", Branchid));
            cmd.Parameters.Add(new SqlParameter("@QUARTER", Quarter));
            return GetDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// Passes branchCodes and isDeductee on unchanged and returns the first result set.
        /// </summary>
        public DataTable GetDeducteeIDBasedonReference(string branchCodes, bool isDeductee)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetDeducteeIDBasedonReference"))
            {
                cmd.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
                cmd.Parameters.Add(new SqlParameter("@ISDEDUCTEE", isDeductee));
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Narrows GetDeducteeIDBasedonReference to one reference number.
        /// </summary>
        public DataTable GetDeducteeIDBasedonReferenceAndBranch(string branchCodes, string referenceNo, bool isDeductee)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetDeducteeIDBasedonReferenceAndBranch"))
            {
                cmd.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));

                cmd.Parameters.Add(new SqlParameter("@REFERENCENO", referenceNo));
                cmd.Parameters.Add(new SqlParameter("@ISDEDUCTEE", isDeductee));
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Returns the first result set of a procedure that takes no parameters.
        /// </summary>
        public DataTable GetNonEmployeeMaxPanReference()
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetAllNonEmployeePanReference"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        public DataTable SerialNoTable(string branchCode)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetNonEmpMaxSrNo"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCode));
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// The deductee ID is sent as a string, together with the quarter and form type as ints.
        /// </summary>
        public DataTable GetDetailIDBasedonDeducteeID(string DeducteeID, int Quarter, int FormType)
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_GetDetailIDBasedOnDeducteeID"))
            {
                cmd.Parameters.Add(new SqlParameter("@DEDUCTEEID", DeducteeID));
                cmd.Parameters.Add(new SqlParameter("@QUARTER", Quarter));
                cmd.Parameters.Add(new SqlParameter("@FORMTYPE", FormType));
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Looks sections up by name; how the name is matched is decided entirely by the procedure.
        /// </summary>
        public DataTable GetSectionIDBasedonSectionName(string SectionName)
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_GetSectionIDBasedOnSectionName"))
            {
                cmd.Parameters.Add(new SqlParameter("@SECTIONNAME", SectionName));
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Runs the update for one branch and quarter and returns nothing. Exceptions pass straight
        /// to the caller.
        /// </summary>
        public void UpdateUIN(int branchID, int quarter)
        {
            using (DbCommand cmd = new SqlCommand("USP_FI5GH_UPDATEUINFYTAN"))
            {
                cmd.Parameters.Add(new SqlParameter("@BRANCHID", branchID));
                cmd.Parameters.Add(new SqlParameter("@QUARTER", quarter));
                cmd.CommandType = CommandType.StoredProcedure;
                ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Returns the first result set for the given branch codes and reference numbers, each
        /// passed as one string.
        /// </summary>
        public DataTable GetExistingDeductees(string branchCodes, string refrenceNos)
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_GETALLDEDUCTEEIDS"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
                cmd.Parameters.Add(new SqlParameter("@REFERENCENOS", refrenceNos));
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Copies matched source values into the caller's destTable and sends every changed row
        /// through the update procedure, inside one transaction on a connection of its own. Either
        /// all rows are saved, or on any exception all are rolled back and false is returned.
        /// destTable must hold rows as loaded from the database, because their original branch ID
        /// and reference number identify each row.
        /// </summary>
        public bool UpdateExistingDeductees(DataTable srcTable, DataTable destTable)
        {
            bool blnisSaved = true;
            SqlTransaction trans;
            SqlConnection cn = new SqlConnection();
            cn.ConnectionString = connectionString;
            cn.Open();
            // Open and BeginTransaction sit outside the try, so a failure in either propagates to
            // the caller instead of returning false.
            trans = cn.BeginTransaction();

            try
            {
                SqlDataAdapter da = new SqlDataAdapter();
                da.UpdateCommand = new SqlCommand("USP_F15GH_UPDATEEXISTINGDEDUCTEES", cn);
                // The command has to carry the transaction explicitly. SqlClient refuses to
                // execute a command on a connection with a pending local transaction unless the
                // command is enlisted in it.
                da.UpdateCommand.Transaction = trans;
                da.UpdateCommand.CommandType = CommandType.StoredProcedure;

                System.Data.SqlClient.SqlParameter spBranchID = da.UpdateCommand.Parameters.Add("@BRANCHID", System.Data.SqlDbType.Int);
                spBranchID.SourceColumn = "BRANCHID";
                System.Data.SqlClient.SqlParameter spRefNo = da.UpdateCommand.Parameters.Add("@REFNO", System.Data.SqlDbType.VarChar);
                spRefNo.SourceColumn = "REFERENCENO";
                System.Data.SqlClient.SqlParameter spName = da.UpdateCommand.Parameters.Add("@NAME", System.Data.SqlDbType.VarChar);
                spName.SourceColumn = "NAME";
                System.Data.SqlClient.SqlParameter spPan = da.UpdateCommand.Parameters.Add("@PAN", System.Data.SqlDbType.VarChar);
                spPan.SourceColumn = "PAN";
                System.Data.SqlClient.SqlParameter spPanRef = da.UpdateCommand.Parameters.Add("@PANREFERENCE", System.Data.SqlDbType.VarChar);
                spPanRef.SourceColumn = "PANREFERENCE";
                System.Data.SqlClient.SqlParameter spAdd1 = da.UpdateCommand.Parameters.Add("@ADDRESS1", System.Data.SqlDbType.VarChar);
                spAdd1.SourceColumn = "ADDRESS1";
                System.Data.SqlClient.SqlParameter spAdd2 = da.UpdateCommand.Parameters.Add("@ADDRESS2", System.Data.SqlDbType.VarChar);
                spAdd2.SourceColumn = "ADDRESS2";
                System.Data.SqlClient.SqlParameter spAdd3 = da.UpdateCommand.Parameters.Add("@ADDRESS3", System.Data.SqlDbType.VarChar);
                spAdd3.SourceColumn = "ADDRESS3";
                System.Data.SqlClient.SqlParameter spAdd4 = da.UpdateCommand.Parameters.Add("@ADDRESS4", System.Data.SqlDbType.VarChar);
                spAdd4.SourceColumn = "ADDRESS4";
                System.Data.SqlClient.SqlParameter spAdd5 = da.UpdateCommand.Parameters.Add("@ADDRESS5", System.Data.SqlDbType.VarChar);
                spAdd5.SourceColumn = "ADDRESS5";
                System.Data.SqlClient.SqlParameter spPincode = da.UpdateCommand.Parameters.Add("@PINCODE", System.Data.SqlDbType.VarChar);
                spPincode.SourceColumn = "PINCODE";
                System.Data.SqlClient.SqlParameter spSid = da.UpdateCommand.Parameters.Add("@STATEID", System.Data.SqlDbType.Int);
                spSid.SourceColumn = "STATEID";
                System.Data.SqlClient.SqlParameter spEmailID = da.UpdateCommand.Parameters.Add("@EMAILADDRESS", System.Data.SqlDbType.VarChar);
                spEmailID.SourceColumn = "EMAILADDRESS";
                System.Data.SqlClient.SqlParameter spMobileNo = da.UpdateCommand.Parameters.Add("@MOBILENO", System.Data.SqlDbType.VarChar);
                spMobileNo.SourceColumn = "MOBILENO";
                // @CODE is a TinyInt, so a DEDUCTEECODE outside 0 to 255 cannot be sent. That
                // failure rolls back every row.
                System.Data.SqlClient.SqlParameter spDedCode = da.UpdateCommand.Parameters.Add("@CODE", System.Data.SqlDbType.TinyInt);
                spDedCode.SourceColumn = "DEDUCTEECODE";

                // Branch ID and reference number are sent as loaded and locate the row; the other
                // parameters send the new values.
                spBranchID.SourceVersion = DataRowVersion.Original;
                spRefNo.SourceVersion = DataRowVersion.Original;

                foreach (DataRow r1 in srcTable.Rows)
                {
                    foreach (DataRow r2 in destTable.Rows)
                    {
                        // DataRow lookups fall back to a case-insensitive match, so "ReferenceNo"
                        // finds a REFERENCENO column. The source supplies Name, PanRef and CITY,
                        // which feed NAME, PANREFERENCE and ADDRESS5.
                        if (r2["ReferenceNo"].ToString() == r1["ReferenceNo"].ToString() &&
                            Convert.ToInt32(r2["BRANCHID"]) == Convert.ToInt32(r1["BRANCHID"]))
                        {
                            r2["NAME"] = r1["Name"].ToString();
                            r2["PAN"] = r1["PAN"].ToString();
                            r2["PANREFERENCE"] = r1["PanRef"].ToString();
                            r2["ADDRESS1"] = r1["ADDRESS1"].ToString();
                            r2["ADDRESS2"] = r1["ADDRESS2"].ToString();
                            r2["ADDRESS3"] = r1["ADDRESS3"].ToString();
                            r2["ADDRESS4"] = r1["ADDRESS4"].ToString();
                            r2["ADDRESS5"] = r1["CITY"].ToString();
                            r2["PINCODE"] = r1["PINCODE"].ToString();
                            r2["STATEID"] = Convert.ToInt32(r1["STATEID"]);
                            r2["EMAILADDRESS"] = r1["EMAILADDRESS"].ToString();
                            r2["MOBILENO"] = r1["MOBILENO"].ToString();
                            r2["DEDUCTEECODE"] = Convert.ToInt32(r1["DEDUCTEECODE"]);
                            break;
                        }
                    }
                }

                // Runs inside trans. A failure on any row throws, the catch rolls back, and rows
                // already sent are undone as well.
                da.Update(destTable);
                destTable = null;
                srcTable = null;
                trans.Commit();
            }
            catch (Exception ex)
            {
                blnisSaved = false;
                trans.Rollback();
            }
            finally
            {
                // After a commit or a rollback the connection is still open, so it is closed here.
                // If Open never succeeded, the exception has already left before the try.
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    cn.Close();
                    cn.Dispose();
                }
            }
            return blnisSaved;
        }

        /// <summary>
        /// Builds a map from PAN to unique ID number for the given form type. A PAN that appears
        /// twice makes Dictionary.Add throw ArgumentException, which reaches the caller.
        /// </summary>
        public Dictionary<string, string> GetPanUin(int FormType)
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_GETPANUIN"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@FORMTYPE", FormType));
                // The reader is read to the end here, then closed, which closes its connection.
                DbDataReader rdr = GetDataReader(cmd);
                Dictionary<string, string> Pan = GetAllPANUIN(rdr);
                rdr.Close();
                return Pan;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change how rows become entries. Unlike
        /// GetAllPANRefNoCollection, it does not skip duplicate keys.
        /// </summary>
        protected virtual Dictionary<string, string> GetAllPANUIN(DbDataReader reader)
        {
            Dictionary<string, string> Pans = new Dictionary<string, string>();
            if (reader != null)
            {
                while (reader.Read())
                {
                    Pans.Add(Convert.ToString(reader["PAN"]), Convert.ToString(reader["UNIQUEIDNUMBER"]));
                }
            }
            return Pans;
        }

        /// <summary>
        /// Maps branch ID, as a string, to PAN through GetPan. A branch that comes back in two rows
        /// makes Add throw.
        /// </summary>
        public Dictionary<string, string> GetAllPan()
        {
            using (DbCommand cmd = new SqlCommand("USP_F15GH_GETALLPAN"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                DbDataReader rdr = GetDataReader(cmd);
                Dictionary<string, string> Pan = GetPan(rdr);
                rdr.Close();
                return Pan;
            }
        }

        /// <summary>
        /// Key is BRANCHID converted to a string, value is PAN. Both NULL columns become empty
        /// strings, and a second empty key would throw on Add.
        /// </summary>
        protected virtual Dictionary<string, string> GetPan(DbDataReader reader)
        {
            Dictionary<string, string> Pans = new Dictionary<string, string>();
            if (reader != null)
            {
                while (reader.Read())
                {
                    Pans.Add(Convert.ToString(reader["BRANCHID"]), Convert.ToString(reader["PAN"]));
                }
            }
            return Pans;
        }
        /// <summary>
        /// Maps SALARYSECTIONID, CATEGORY and SECTIONNAME of every row into SalarySections objects.
        /// Closing the reader releases the connection GetDataReader opened.
        /// </summary>
        public List<SalarySections> GetSalarySections()
        {
            List<SalarySections> SalarySectionList = new List<SalarySections>();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetSalarySections";
            DbDataReader dr = GetDataReader(cmd);
            while (dr.Read())
            {
                SalarySectionList.Add(
                    new SalarySections()
                    {
                        SectionID = Common.ConvertToInt(dr["SALARYSECTIONID"]),
                        Category = Common.ConvertToInt(dr["CATEGORY"]),
                        SectionName = Convert.ToString(dr["SECTIONNAME"])
                    });
            }
            if (dr != null)
            {
                dr.Close();
                dr.Dispose();
            }
            cmd.Dispose();
            return SalarySectionList;

        }

        /// <summary>
        /// Returns an empty list when the procedure yields no rows. The reader is closed here,
        /// which also closes its connection.
        /// </summary>
        public List<CVIA80C> GetCVIA80C()
        {
            List<CVIA80C> CVIA80CList = new List<CVIA80C>();
            DbCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GetCVIA80C";
            DbDataReader dr = GetDataReader(cmd);
            if (dr != null)
            {
                CVIA80CList = GetCVIA80CCOllectionFromReader(dr);
            }
            if (dr != null)
            {
                dr.Close();
                dr.Dispose();
            }
            return CVIA80CList;
        }

        /// <summary>
        /// Reads to the end of the reader and builds one CVIA80C per row; the caller closes the
        /// reader.
        /// </summary>
        protected virtual List<CVIA80C> GetCVIA80CCOllectionFromReader(DbDataReader reader)
        {
            List<CVIA80C> CVIA80CList = new List<CVIA80C>();
            while (reader.Read())
            {
                CVIA80CList.Add(GetCVIA80CFromReader(reader));
            }
            return CVIA80CList;
        }

        /// <summary>
        /// A NULL ID throws InvalidCastException, while a NULL DESC becomes an empty string.
        /// </summary>
        protected virtual CVIA80C GetCVIA80CFromReader(DbDataReader reader)
        {
            return
                new CVIA80C()
                {
                    CVIA80CID = Convert.ToInt32(reader["ID"]),
                    CVIA80CDESC = Convert.ToString(reader["DESC"])
                };
        }

        /// <summary>
        /// Runs the delete for one branch and reference number, turning any exception into false.
        /// true means only that no exception occurred, not that any row was deleted.
        /// </summary>
        public bool DeleteExistingSalaryDetails(string branchID, string referenceNo)
        {
            bool retVal = true;
            try
            {
                DbCommand cmd = new SqlCommand();
                cmd.CommandText = "USP_TDS_SalaryDetailBulkDeleteBasedOnBranch";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@BRANCHID", branchID));
                cmd.Parameters.Add(new SqlParameter("@REFERENCENO", referenceNo));
                ExecuteNonQuery(cmd);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Passes branch ID, reference number and the deductee flag on unchanged and returns the
        /// first result set.
        /// </summary>
        public DataTable GetEmployeesDetail(string branchID, string referenceNo, bool isDeductee)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetAllEmployeeBasedOnBranch"))
            {
                cmd.Parameters.Add(new SqlParameter("@BRANCHID", branchID));
                cmd.Parameters.Add(new SqlParameter("@REFERENCENO", referenceNo));
                cmd.Parameters.Add(new SqlParameter("@ISDEDUCTEE", isDeductee));
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Returns the first result set for one branch and a string of reference numbers.
        /// </summary>
        public DataTable GetExistingEmployees(string branchID, string refrenceNos)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetEmployeeBasedOnReferenceAndBranch"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@branchID", branchID));
                cmd.Parameters.Add(new SqlParameter("@REFERENCENOS", refrenceNos));
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Transactional like UpdateExistingDeductees, but rows are matched by deductee ID alone.
        /// Each source row therefore updates the first destination row with that ID, whatever its
        /// branch. All rows commit together, or all roll back and false is returned.
        /// </summary>
        public bool UpdateEmployeeDetail(DataTable srcTable, DataTable destTable)
        {
            bool blnisSaved = true;
            SqlTransaction trans;
            SqlConnection cn = new SqlConnection();
            cn.ConnectionString = connectionString;
            cn.Open();
            trans = cn.BeginTransaction();

            try
            {
                SqlDataAdapter da = new SqlDataAdapter();
                da.UpdateCommand = new SqlCommand("USP_TDS_UpdateImportEmployeeDetail", cn);
                da.UpdateCommand.Transaction = trans;
                da.UpdateCommand.CommandType = CommandType.StoredProcedure;
                
                // Only DEDUCTEEID is sent with its original value as the key; every other
                // parameter carries the copied current value.
                System.Data.SqlClient.SqlParameter spEmpFrom = da.UpdateCommand.Parameters.Add("@EMPFROMDATE", System.Data.SqlDbType.DateTime);
                spEmpFrom.SourceColumn = "EMPLOYMENTFROM";
                System.Data.SqlClient.SqlParameter spEmpTo = da.UpdateCommand.Parameters.Add("@EMPTODATE", System.Data.SqlDbType.DateTime);
                spEmpTo.SourceColumn = "EMPLOYMENTTO";
                System.Data.SqlClient.SqlParameter spIsSeniorCitizen = da.UpdateCommand.Parameters.Add("@ISSENIORCITIZEN", System.Data.SqlDbType.Int);
                spIsSeniorCitizen.SourceColumn = "ISSENIORCITIZEN";
                System.Data.SqlClient.SqlParameter spGender = da.UpdateCommand.Parameters.Add("@GENDER", System.Data.SqlDbType.Int);
                spGender.SourceColumn = "GENDER";

                System.Data.SqlClient.SqlParameter spName = da.UpdateCommand.Parameters.Add("@NAME", System.Data.SqlDbType.VarChar);
                spName.SourceColumn = "NAME";
                System.Data.SqlClient.SqlParameter spPan = da.UpdateCommand.Parameters.Add("@PAN", System.Data.SqlDbType.VarChar);
                spPan.SourceColumn = "PAN";
                System.Data.SqlClient.SqlParameter spPanRef = da.UpdateCommand.Parameters.Add("@PANREFERENCE", System.Data.SqlDbType.VarChar);
                spPanRef.SourceColumn = "PANREFERENCE";
                System.Data.SqlClient.SqlParameter spAdd1 = da.UpdateCommand.Parameters.Add("@ADDRESS1", System.Data.SqlDbType.VarChar);
                spAdd1.SourceColumn = "ADDRESS1";
                System.Data.SqlClient.SqlParameter spAdd2 = da.UpdateCommand.Parameters.Add("@ADDRESS2", System.Data.SqlDbType.VarChar);
                spAdd2.SourceColumn = "ADDRESS2";
                System.Data.SqlClient.SqlParameter spAdd3 = da.UpdateCommand.Parameters.Add("@ADDRESS3", System.Data.SqlDbType.VarChar);
                spAdd3.SourceColumn = "ADDRESS3";
                System.Data.SqlClient.SqlParameter spAdd4 = da.UpdateCommand.Parameters.Add("@ADDRESS4", System.Data.SqlDbType.VarChar);
                spAdd4.SourceColumn = "ADDRESS4";
                System.Data.SqlClient.SqlParameter spAdd5 = da.UpdateCommand.Parameters.Add("@ADDRESS5", System.Data.SqlDbType.VarChar);
                spAdd5.SourceColumn = "ADDRESS5";
                System.Data.SqlClient.SqlParameter spSid = da.UpdateCommand.Parameters.Add("@STATEID", System.Data.SqlDbType.Int);
                spSid.SourceColumn = "STATEID";
                System.Data.SqlClient.SqlParameter spPincode = da.UpdateCommand.Parameters.Add("@PINCODE", System.Data.SqlDbType.VarChar);
                spPincode.SourceColumn = "PINCODE";
                System.Data.SqlClient.SqlParameter spMobileNo = da.UpdateCommand.Parameters.Add("@PHONENO", System.Data.SqlDbType.VarChar);
                spMobileNo.SourceColumn = "PHONENO";
                System.Data.SqlClient.SqlParameter spEmailID = da.UpdateCommand.Parameters.Add("@EMAILADDRESS", System.Data.SqlDbType.VarChar);
                spEmailID.SourceColumn = "EMAILADDRESS";
                System.Data.SqlClient.SqlParameter spDedID = da.UpdateCommand.Parameters.Add("@DEDUCTEEID", System.Data.SqlDbType.Int);
                spDedID.SourceColumn = "DEDUCTEEID";
                spDedID.SourceVersion = DataRowVersion.Original;

                foreach (DataRow r1 in srcTable.Rows)
                {
                    foreach (DataRow r2 in destTable.Rows)
                    {
                        if (Convert.ToInt32(r2["DEDUCTEEID"]) == Convert.ToInt32(r1["DEDUCTEEID"]))
                        {
                            // The source columns are EMPLOYMENTFROM and EMPLOYMENTTO, the same as the
                            // destination names. Both must be valid dates or the whole save rolls
                            // back.
                            r2["EMPLOYMENTFROM"] = Convert.ToDateTime(r1["EMPLOYMENTFROM"]);
                            r2["EMPLOYMENTTO"] = Convert.ToDateTime(r1["EMPLOYMENTTO"]);
                            r2["ISSENIORCITIZEN"] = Convert.ToInt32(r1["SENIORCITIZEN"]);
                            // GENDER is assigned from a string, and the parameter then sends it as
                            // an Int, so the text must be numeric or the save rolls back.
                            r2["GENDER"] = Convert.ToString(r1["GENDER"]);

                            // Source DEDUCTEENAME becomes NAME, and source ADDRESS5 stays
                            // ADDRESS5. This differs from UpdateExistingDeductees, where CITY
                            // feeds ADDRESS5.
                            r2["NAME"] = r1["DEDUCTEENAME"].ToString();
                            r2["PAN"] = r1["PAN"].ToString();
                            r2["PANREFERENCE"] = r1["PANREFERENCE"].ToString();
                            r2["ADDRESS1"] = Convert.ToString(r1["ADDRESS1"]);
                            r2["ADDRESS2"] = Convert.ToString(r1["ADDRESS2"]);
                            r2["ADDRESS3"] = Convert.ToString(r1["ADDRESS3"]);
                            r2["ADDRESS4"] = Convert.ToString(r1["ADDRESS4"]);
                            r2["ADDRESS5"] = Convert.ToString(r1["ADDRESS5"]);
                            r2["STATEID"] = Convert.ToInt32(r1["STATEID"]);
                            r2["PINCODE"] = Convert.ToString(r1["PINCODE"]);
                            // The source columns PHONENUMBER and EMAILADDRESS feed PHONENO and EMAILADDRESS.
                            r2["PHONENO"] = Convert.ToString(r1["PHONENUMBER"]);
                            r2["EMAILADDRESS"] = Convert.ToString(r1["EMAILADDRESS"]);
                            break;
                        }
                    }
                }

                // Sends every modified row inside trans. Rows whose deductee ID matched no source
                // row stay Unchanged and are skipped.
                da.Update(destTable);
                destTable = null;
                srcTable = null;
                trans.Commit();
            }
            catch (Exception ex)
            {
                blnisSaved = false;
                trans.Rollback();
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    cn.Close();
                    cn.Dispose();
                }
            }
            return blnisSaved;
        }

        /// <summary>
        /// branchid is sent as a string, and only the first result set is returned.
        /// </summary>
        public DataTable SerialNo(string branchid)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetEmpMaxSrNoBasedOnBranchID"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@BRANCHID", branchid));
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// branchCodes and refrenceNos each go to the procedure as a single string.
        /// </summary>
        public DataTable GetSalaryDetails(string branchCodes, string refrenceNos)
        {
            DbCommand cmd = new SqlCommand();
            cmd.CommandText = "USP_TDS_GetSalaryDetailsBasedOnReferenceAndBranch";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            cmd.Parameters.Add(new SqlParameter("@REFERENCENOS", refrenceNos));
            return GetDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// Same parameters as GetSalaryDetails, sent to a different procedure.
        /// </summary>
        public DataTable GetchapterVIADetails(string branchCodes, string refrenceNos)
        {
            DbCommand cmd = new SqlCommand();
            cmd.CommandText = "USP_TDS_GETCHAPTERVIABASEDONREFERENCEANDBRANCH";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@BRANCHCODES", branchCodes));
            cmd.Parameters.Add(new SqlParameter("@REFERENCENOS", refrenceNos));
            return GetDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// Runs a procedure with no parameters, so what it updates is decided entirely on the
        /// server. Any exception becomes false.
        /// </summary>
        public bool UpdateTDSAmount()
        {
            bool retVal = true;
            try
            {
                DbCommand cmd = new SqlCommand();
                cmd.CommandText = "USP_TDS_UPDATETDSAMOUNT";
                cmd.CommandType = CommandType.StoredProcedure;
                ExecuteNonQuery(cmd);
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        #endregion

        #region PAN Based

        /// <summary>
        /// Same as GetAllPan but calls another procedure. It reuses GetPan, so it also maps branch
        /// ID to PAN and throws on a repeated branch ID.
        /// </summary>
        public Dictionary<string, string> GetAllPans()
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GETALLPANCBI"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                DbDataReader rdr = GetDataReader(cmd);
                Dictionary<string, string> Pan = GetPan(rdr);
                rdr.Close();
                return Pan;
            }
        }

        /// <summary>
        /// Builds a map from reference number to PAN. Closing the reader closes the connection
        /// GetDataReader opened.
        /// </summary>
        public Dictionary<string, string> GetAllPANRefNo()
        {
            DbCommand cmd = new SqlCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "USP_TDS_GETPANREFNOANDBRANCH";
            DbDataReader rdr = GetDataReader(cmd);
            Dictionary<string, string> PanRef = GetAllPANRefNoCollection(rdr);
            rdr.Close();
            cmd.Dispose();
            return PanRef;
        }

        /// <summary>
        /// Keeps the first PAN seen for each reference number and skips later rows with the same
        /// number without error. For rows (R1, P1) then (R1, P2), the map holds R1 mapped to P1.
        /// </summary>
        protected virtual Dictionary<string, string> GetAllPANRefNoCollection(DbDataReader reader)
        {
            Dictionary<string, string> Pans = new Dictionary<string, string>();
            if (reader != null)
            {
                while (reader.Read())
                {
                    if (!Pans.ContainsKey(Convert.ToString(reader["REFERENCENO"])))
                        Pans.Add(Convert.ToString(reader["REFERENCENO"]), Convert.ToString(reader["PAN"]));
                }
            }
            return Pans;
        }

        /// <summary>
        /// Returns the first result set for one branch and one PAN.
        /// </summary>
        public DataTable GetEmployeesDetailBesedOnPAN(string branchID, string pan)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetAllEmployeeBasedOnBranchAndPan"))
            {
                cmd.Parameters.Add(new SqlParameter("@BRANCHID", branchID));
                cmd.Parameters.Add(new SqlParameter("@PAN", pan));
                cmd.CommandType = CommandType.StoredProcedure;
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Same lookup pattern as GetExistingEmployees, keyed by PAN instead of reference numbers.
        /// </summary>
        public DataTable GetExistingEmployeeBasedOnPan(string branchID, string pan)
        {
            using (DbCommand cmd = new SqlCommand("USP_TDS_GetEmployeesBasedOnPanAndBranch"))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@branchID", branchID));
                cmd.Parameters.Add(new SqlParameter("@PAN", pan));
                return GetDataSet(cmd).Tables[0];
            }
        }

        /// <summary>
        /// Writes new reference numbers onto employee rows matched by deductee ID, all in one
        /// transaction. Only REFERENCENO changes, and the deductee ID as loaded identifies each
        /// row.
        /// </summary>
        public bool UpdateEmployeeRefDetail(DataTable srcTable, DataTable destTable)
        {
            bool blnisSaved = true;
            SqlTransaction trans;
            SqlConnection cn = new SqlConnection();
            cn.ConnectionString = connectionString;
            cn.Open();
            trans = cn.BeginTransaction();

            try
            {
                SqlDataAdapter da = new SqlDataAdapter();
                da.UpdateCommand = new SqlCommand("USP_TDS_UpdateEmployeeRefDetail", cn);
                da.UpdateCommand.Transaction = trans;
                da.UpdateCommand.CommandType = CommandType.StoredProcedure;

                System.Data.SqlClient.SqlParameter pRefNo = da.UpdateCommand.Parameters.Add("@REFERENCENO", System.Data.SqlDbType.VarChar);
                pRefNo.SourceColumn = "REFERENCENO";

                System.Data.SqlClient.SqlParameter pDedID = da.UpdateCommand.Parameters.Add("@DEDUCTEEID", System.Data.SqlDbType.Int);
                pDedID.SourceColumn = "DEDUCTEEID";
                pDedID.SourceVersion = DataRowVersion.Original;

                // For each source row, the first destination row with the same deductee ID takes
                // its reference number. Source rows with no match change nothing.
                foreach (DataRow r1 in srcTable.Rows)
                {
                    foreach (DataRow r2 in destTable.Rows)
                    {
                        if (Convert.ToInt32(r2["DEDUCTEEID"]) == Convert.ToInt32(r1["DEDUCTEEID"]))
                        {
                            r2["REFERENCENO"] = Convert.ToString(r1["REFERENCENO"]);
                            break;
                        }
                    }
                }

                // A failure on any row rolls back the whole set, including rows already sent.
                da.Update(destTable);
                destTable = null;
                srcTable = null;
                trans.Commit();
            }
            catch (Exception ex)
            {
                blnisSaved = false;
                trans.Rollback();
            }
            finally
            {
                if (cn != null && cn.State == ConnectionState.Open)
                {
                    cn.Close();
                    cn.Dispose();
                }
            }
            return blnisSaved;
        }

        #endregion
    }
}
