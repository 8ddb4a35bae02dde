/*
 * Runs the SQL behind CommonData's counts, user lists and earnings, building each statement as
 * text and executing it through SqlHelper. UseridList, OrderInfoList and CpsClick join caller text
 * straight into the statement. Their argument must therefore already be a valid WHERE condition or
 * a comma-separated list of numeric ids.
 */
using System.Data;
using System.Data.SqlClient;
using EvreTix.SQLDAL;
using EvreTix.Promotion.Model;
using EvreTix.Common;

namespace EvreTix.Promotion.SQLDAL
{
    public class SD_Orderinfo
    {
        /// <summary>
        /// Counts orders credited to a promoter: this method counts Settle=1 and the next one
        /// Settle=0.
        /// </summary>
        public static int CountSettleOrder()
        {
            string strSql = "SELECT Count([ID]) FROM [ZL_Orderinfo] WHERE [Settle]=1 AND [Promoter]>0";
            return SqlHelper.ObjectToInt32(SqlHelper.ExecuteScalar(CommandType.Text, strSql));
        }
        public static int CountSettle_0_Order()
        {
            string strSql = "SELECT Count([ID]) FROM [ZL_Orderinfo] WHERE [Settle]=0 AND [Promoter]>0";
            return SqlHelper.ObjectToInt32(SqlHelper.ExecuteScalar(CommandType.Text, strSql));
        }
        public DataTable LmUserList(int showNum, int PageNum)
        {
            // tjr is the parent's username, and a null or empty parentuserid comes back as '0'.
            string strSql = "select top " + showNum + " Zl_u.username,Zl_u.userid,Zl_u.regtime,(select username from zl_user Zl_b where Zl_u.parentuserid=Zl_b.userid) tjr,case when parentuserid is null or parentuserid='' then '0' else parentuserid end parentuserid from zl_user Zl_u";
            // Pages by exclusion, skipping the first (PageNum-1)*showNum userids. With showNum 20
            // and PageNum 3 it skips 40 and returns the next 20, and PageNum 1 skips none.
            strSql += " where userid not in(select top " + (PageNum - 1) * showNum + " userid from zl_user order by userid) order by userid";
            return SqlHelper.ExecuteTable(CommandType.Text, strSql);

        }
        public static int CountLmUserList()
        {
            string strSql = "SELECT Count([userid]) FROM [zl_user]";
            return SqlHelper.ObjectToInt32(SqlHelper.ExecuteScalar(CommandType.Text, strSql));
        }
        public DataTable UseridList(string where)
        {
            string strSql = "select userid from zl_user where " + where;
            return SqlHelper.ExecuteTable(CommandType.Text, strSql);

        }
        public DataTable OrderInfoList(string useridList)
        {
            string strSql = "select ordersamount,promoter  from ZL_orderinfo where settle=1 and userid in(" + useridList + ")";
            return SqlHelper.ExecuteTable(CommandType.Text, strSql);

        }
        public DataTable CpsClick(string useridList)
        {
            // count(*) yields one cNum row even when no clicks match.
            string strSql = "select count(*) cNum from ZL_CpsClick where userid in(" + useridList + ")";
            return SqlHelper.ExecuteTable(CommandType.Text, strSql);

        }
        public DataTable UserList()
        {
            string strSql = "select Zl_u.parentuserid,userid,parentuserid,username,(select username from zl_user Zl_b where Zl_u.parentuserid=Zl_b.userid) tjr,(select truename from zl_userbase where userid=zl_u.userid) zsname from zl_user Zl_u";
            return SqlHelper.ExecuteTable(CommandType.Text, strSql);
        }
        public int CountParentID(string UserID)
        {
            // UserID goes through CLng before being joined into the SQL, and rows whose
            // parentuserid is 0 are excluded.
            string strSql = "select count(*) from zl_user where parentuserid<>0 and parentuserid=" + DataConverter.CLng(UserID);
            return DataConverter.CLng(SqlHelper.ExecuteScalar(CommandType.Text, strSql));
        }
    }
}
