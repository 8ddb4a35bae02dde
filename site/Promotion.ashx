<%@ WebHandler Language="C#" Class="Promotion" %>
// The site's start: one handler that runs the module's actions; plain text out, a table as tab-separated lines.
using System;
using System.Data;
using System.Reflection;
using System.Web;
using EvreTix.Common;
using EvreTix.Promotion.BLL;
using EvreTix.Promotion.Model;

public class Promotion : IHttpHandler
{
    public bool IsReusable
    {
        get { return false; }
    }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        HttpResponse response = context.Response;
        response.ContentType = "text/plain";
        CommonData commonData = new CommonData();
        string userid = DataConverter.CLng(request["userid"]).ToString();
        switch (request["action"])
        {
            case "click":
                M_CpsClick click = new M_CpsClick { UserID = DataConverter.CLng(request["userid"]), PromotionCode = request["code"], Traffic = DataConverter.CLng(request["traffic"]), IP = request.UserHostAddress };
                response.Write(new B_CpsClick().Count(click));
                break;
            case "config":
                B_PromotionConfig b_PromotionConfig = new B_PromotionConfig();
                M_PromotionConfig config = b_PromotionConfig.Get();
                foreach (PropertyInfo property in typeof(M_PromotionConfig).GetProperties())
                {
                    if (request.HttpMethod != "POST")
                        response.Write(property.Name + "=" + property.GetValue(config, null) + "\n");
                    else if (request.Form[property.Name] != null)
                        property.SetValue(config, Convert.ChangeType(request.Form[property.Name], property.PropertyType), null);
                }
                if (request.HttpMethod == "POST")
                    response.Write(b_PromotionConfig.Update(config));
                break;
            case "counts":
                response.Write("clicks=" + CommonData.GetAllCount() + "\nsettled=" + CommonData.CountSettleOrder() + "\nunsettled=" + CommonData.CountSettle_0_Order() + "\n");
                break;
            case "members":
                response.Write(CommonData.CountLmUserList() + "\n");
                Write(response, commonData.LmUserList(DataConverter.CLng(request["size"]), DataConverter.CLng(request["page"])));
                break;
            case "users":
                Write(response, commonData.UserList());
                break;
            case "downline":
                Write(response, commonData.UseridList("parentuserid=" + userid));
                break;
            case "orders":
                Write(response, commonData.OrderInfoList(userid));
                break;
            case "clicks":
                Write(response, commonData.CpsClick(userid));
                break;
            case "commission":
                response.Write(commonData.GetLi(request["userid"]));
                break;
        }
    }

    private static void Write(HttpResponse response, DataTable table)
    {
        foreach (DataColumn column in table.Columns)
            response.Write(column.ColumnName + (column.Ordinal + 1 < table.Columns.Count ? "\t" : "\n"));
        foreach (DataRow row in table.Rows)
            response.Write(string.Join("\t", row.ItemArray) + "\n");
    }
}
