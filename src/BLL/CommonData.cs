/*
 * Computes a promoter's earnings from the referral tree in zl_user, where each user row points to
 * a parent through parentuserid. GetLi loads the settings into the m_PromotionConfig field. For
 * each enabled kind of earning it then calls GetTi for sales commission, GetClick for click pay or
 * GetGuide for the referral bonus. Those three read the field, so they depend on it having been
 * loaded. GetTi and GetClick walk the tree one level per loop pass, fetch that level's user ids
 * through SD_Orderinfo.UseridList and total that level's orders or clicks times the level's rate.
 */
using System;
using System.Linq;
using EvreTix.Promotion.SQLDAL;
using System.Data;
using EvreTix.Promotion.Model;
using EvreTix.Common;

namespace EvreTix.Promotion.BLL
{
    public class CommonData
    {
        /// <summary>
        /// The three static counts return the data layer's integers as strings.
        /// </summary>
        public static string GetAllCount()
        {
            return SD_CpsClick.GetAllCount().ToString();
        }
        public static string CountSettleOrder()
        {
            return SD_Orderinfo.CountSettleOrder().ToString();
        }
        public static string CountSettle_0_Order()
        {
            return SD_Orderinfo.CountSettle_0_Order().ToString();
        }

        /// <summary>
        /// Starts with default settings, where every flag is false and every count and rate is 0.
        /// Until GetLi replaces it, GetTi and GetClick run zero levels and return 0, and GetGuide
        /// returns 0.
        /// </summary>
        M_PromotionConfig m_PromotionConfig = new M_PromotionConfig();
        B_PromotionConfig b_PromotionConfig = new B_PromotionConfig();
        SD_Orderinfo sd_Orderinfo = new SD_Orderinfo();

        /// <summary>
        /// showNum is the page size and PageNum counts from 1; SD_Orderinfo.LmUserList does the
        /// paging.
        /// </summary>
        public DataTable LmUserList(int showNum, int PageNum)
        {
            return sd_Orderinfo.LmUserList(showNum, PageNum);
        }
        // 计算总共有多少笔数据
        public static int CountLmUserList()
        {
            return SD_Orderinfo.CountLmUserList();
        }
        public DataTable UseridList(string where)
        {
            return sd_Orderinfo.UseridList(where);
        }
        public DataTable OrderInfoList(string useridList)
        {
            return sd_Orderinfo.OrderInfoList(useridList);
        }
        public DataTable CpsClick(string useridList)
        {
            return sd_Orderinfo.CpsClick(useridList);
        }
        /// <summary>
        /// Returns three amounts joined by commas in the order sales, clicks, guide, and a disabled
        /// kind contributes 0. With clicks disabled, a sales total of 15 and a guide total of 30,
        /// the result is 15,0,30.
        /// </summary>
        public string GetLi(string userid)
        {
            // Reloads the settings on every call into the field that GetTi, GetClick and GetGuide
            // read, so this step must come before them.
            m_PromotionConfig = b_PromotionConfig.Get();

            string li = string.Empty;
            if (m_PromotionConfig.IsSale)
            {
                li += GetTi(userid);
            }
            else
            {
                li += "0";
            }
            li += ",";
            if (m_PromotionConfig.IsClick)
            {
                li += GetClick(userid);
            }
            else
            {
                li += "0";
            }
            li += ",";
            if (m_PromotionConfig.IsGuide)
            {
                li += GetGuide(userid);
            }
            else
            {
                li += "0";
            }
            return li;
        }

        /// <summary>
        /// Click pay. Level 1 is the user's own recorded clicks, level 2 the clicks of users whose
        /// parent is the user, level 3 those of their children, and so on; each level's click count
        /// is multiplied by that level's CLayer rate.
        /// </summary>
        public string GetClick(string userid)
        {
            // Passing the id through CLng makes the value joined into the SQL below a number.
            userid = DataConverter.CLng(userid).ToString();
            int CLayerNum = m_PromotionConfig.CLayerNum;
            // The loop uses only the first CLayerNum of these ten rates.
            double[] CLayerProfit ={
                                          m_PromotionConfig.CLayer_1,m_PromotionConfig.CLayer_2,m_PromotionConfig.CLayer_3,
                                          m_PromotionConfig.CLayer_4,m_PromotionConfig.CLayer_5,m_PromotionConfig.CLayer_6,
                                          m_PromotionConfig.CLayer_7,m_PromotionConfig.CLayer_8,m_PromotionConfig.CLayer_9,
                                          m_PromotionConfig.CLayer_10
                                      };
            string where = "parentuserid=" + userid;
            string useridList = "";
            double li = 0;
            // Before each pass from i=2 on, the text parentuserid=U in where is replaced by
            // parentuserid in(select userid from zl_user where parentuserid=U). The replacement
            // itself ends in parentuserid=U, so the next pass nests one level deeper. For user 7,
            // pass i=1 selects parentuserid=7 (children), i=2 selects grandchildren and i=3
            // great-grandchildren.
            for (int i = 0; i < CLayerNum; i++)
            {
                // The list is cleared on each pass so that it holds only the current level's ids.
                useridList = "";
                if (i == 0)
                {
                    DataTable clickInfo = sd_Orderinfo.CpsClick(userid);
                    if (clickInfo != null)
                    {
                        for (int j = 0; j < clickInfo.Rows.Count; j++)
                        {
                            // The count query returns a single cNum row, so at a rate of 0.5, 40
                            // clicks add 20.
                            li = li + Convert.ToDouble(clickInfo.Rows[j]["cNum"]) * CLayerProfit[i];
                        }
                    }
                }
                else if (i == 1)
                {
                    DataTable idList = sd_Orderinfo.UseridList(where);
                    if (idList != null)
                    {
                        for (int j = 0; j < idList.Rows.Count; j++)
                            useridList += idList.Rows[j]["userid"] + ",";
                        // A level with no users is skipped, so the click query never runs with an
                        // empty IN list.
                        if (idList.Rows.Count > 0)
                        {
                            DataTable clickInfo = sd_Orderinfo.CpsClick(useridList.TrimEnd(','));

                            for (int j = 0; j < clickInfo.Rows.Count; j++)
                            {
                                li = li + Convert.ToDouble(clickInfo.Rows[j]["cNum"]) * CLayerProfit[i];
                            }
                        }
                    }

                }
                else
                {
                    where = where.Replace("parentuserid=" + userid, "parentuserid in(select userid from zl_user where parentuserid=" + userid + ")");
                    DataTable idList = sd_Orderinfo.UseridList(where);
                    if (idList != null)
                    {
                        for (int j = 0; j < idList.Rows.Count; j++)
                            useridList += idList.Rows[j]["userid"] + ",";
                        if (idList.Rows.Count > 0)
                        {
                            DataTable clickInfo = sd_Orderinfo.CpsClick(useridList.TrimEnd(','));

                            for (int j = 0; j < clickInfo.Rows.Count; j++)
                            {
                                li = li + Convert.ToDouble(clickInfo.Rows[j]["cNum"]) * CLayerProfit[i];
                            }
                        }
                    }
                }
            }
            return li.ToString();
        }

        /// <summary>
        /// Sales commission. It walks the levels exactly as GetClick does, but it sums settled
        /// orders and treats the SLayer rates as percentages.
        /// </summary>
        public string GetTi(string userid)
        {
            userid = DataConverter.CLng(userid).ToString();
            int SLayerNum = m_PromotionConfig.SLayerNum;
            double[] SLayerProfit ={
                                          m_PromotionConfig.SLayer_1,m_PromotionConfig.SLayer_2,m_PromotionConfig.SLayer_3,
                                          m_PromotionConfig.SLayer_4,m_PromotionConfig.SLayer_5,m_PromotionConfig.SLayer_6,
                                          m_PromotionConfig.SLayer_7,m_PromotionConfig.SLayer_8,m_PromotionConfig.SLayer_9,
                                          m_PromotionConfig.SLayer_10
                                      };
            string where = "parentuserid=" + userid;
            string useridList = "";
            double ti = 0;
            for (int i = 0; i < SLayerNum; i++)
            {
                useridList = "";
                if (i == 0)
                {

                    DataTable orderInfo = sd_Orderinfo.OrderInfoList(userid);
                    if (orderInfo != null)
                    {
                        for (int j = 0; j < orderInfo.Rows.Count; j++)
                        {
                            // Each order adds its amount times the rate divided by 100: orders of
                            // 200 and 100 at an SLayer_1 of 5 add 10 and 5, so 15 in all.
                            ti = ti + Convert.ToDouble(orderInfo.Rows[j]["ordersamount"]) * SLayerProfit[i] / 100;
                        }
                    }
                }
                else if (i == 1)
                {
                    DataTable idList = sd_Orderinfo.UseridList(where);
                    if (idList != null)
                    {
                        for (int j = 0; j < idList.Rows.Count; j++)
                            useridList += idList.Rows[j]["userid"] + ",";
                        if (idList.Rows.Count > 0)
                        {
                            DataTable orderInfo = sd_Orderinfo.OrderInfoList(useridList.TrimEnd(','));

                            for (int j = 0; j < orderInfo.Rows.Count; j++)
                            {
                                ti = ti + Convert.ToDouble(orderInfo.Rows[j]["ordersamount"]) * SLayerProfit[i] / 100;
                            }
                        }
                    }

                }
                else
                {
                    where = where.Replace("parentuserid=" + userid, "parentuserid in(select userid from zl_user where parentuserid=" + userid + ")");
                    DataTable idList = sd_Orderinfo.UseridList(where);
                    if (idList != null)
                    {
                        for (int j = 0; j < idList.Rows.Count; j++)
                            useridList += idList.Rows[j]["userid"] + ",";
                        if (idList.Rows.Count > 0)
                        {
                            DataTable orderInfo = sd_Orderinfo.OrderInfoList(useridList.TrimEnd(','));

                            for (int j = 0; j < orderInfo.Rows.Count; j++)
                            {
                                ti = ti + Convert.ToDouble(orderInfo.Rows[j]["ordersamount"]) * SLayerProfit[i] / 100;
                            }
                        }
                    }
                }
            }
            // double.ToString formats the total in the current culture.
            return ti.ToString();
        }
        /// <summary>
        /// Referral bonus: the number of users whose parent is this user, times GuideMoney. Three
        /// such users at a GuideMoney of 10 give 30. Only direct children count.
        /// </summary>
        public string GetGuide(string userid)
        {
            return (sd_Orderinfo.CountParentID(userid) * (m_PromotionConfig.GuideMoney)).ToString();
        }
        public DataTable UserList()
        {
            return sd_Orderinfo.UserList();
        }
    }
}
