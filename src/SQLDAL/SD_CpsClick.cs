/*
 * Stores and counts promotion clicks in ZL_CpsClick through SqlHelper, using parameterised SQL for
 * the insert. Add refuses a click without a positive UserID, and GetAllCount counts only rows with
 * a positive UserID, so both apply the same rule.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using EvreTix.SQLDAL;
using EvreTix.Promotion.Model;
namespace EvreTix.Promotion.SQLDAL
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class SD_CpsClick
    {
        private SqlParameter[] GetParameters(M_CpsClick m_CpsClick)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int),
					new SqlParameter("@UserID", SqlDbType.Int),
					new SqlParameter("@PromotionCode", SqlDbType.NVarChar),
					new SqlParameter("@Traffic", SqlDbType.Int),
					new SqlParameter("@IP", SqlDbType.NVarChar),
					new SqlParameter("@CreateTime", SqlDbType.DateTime)};
            // @ID is created and filled, but the INSERT names no ID column, so the model's ID is
            // never written.
            parameters[0].Value = m_CpsClick.ID;
            parameters[1].Value = m_CpsClick.UserID;
            parameters[2].Value = m_CpsClick.PromotionCode;
            parameters[3].Value = m_CpsClick.Traffic;
            parameters[4].Value = m_CpsClick.IP;
            parameters[5].Value = m_CpsClick.CreateTime;
            return parameters;
        }

        public bool Add(M_CpsClick m_CpsClick)
        {
            // Returns false without touching the database when UserID is 0 or negative.
            if (m_CpsClick.UserID <= 0) return false;
            string strSql = "INSERT INTO [ZL_CpsClick]([UserID],[PromotionCode],[Traffic],[IP],[CreateTime])"
                + "values(@UserID,@PromotionCode,@Traffic,@IP,@CreateTime)";
            SqlParameter[] parameters = GetParameters(m_CpsClick);
            return SqlHelper.ExecuteSql(strSql, parameters);
        }
        public static int GetAllCount()
        {
            string strSql = "SELECT Count([ID]) FROM [ZL_CpsClick] WHERE [UserID]>0";
            return SqlHelper.ObjectToInt32(SqlHelper.ExecuteScalar(CommandType.Text, strSql));
        }
    }
}
