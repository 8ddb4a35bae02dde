/*
 * Keeps the promotion settings in an XML file on the site and copies them to and from an
 * M_PromotionConfig. Update writes each property's text into the child element of the same name
 * under the root Promotion element, then saves the file. Get reads those elements back and
 * converts each text to the property's type. Both methods share one XmlDocument and one model held
 * in fields, reload the file on every call and match elements only by name. An element the switch
 * does not list is left as it is, and a property with no element keeps its current value.
 */
using EvreTix.Promotion.Model;
using System.Xml;
using System.Xml.XPath;
using EvreTix.Common;
namespace EvreTix.Promotion.BLL
{
    /// <summary>
    /// Derives from the ASP.NET page class; the only inherited member the methods use is Server,
    /// which maps the site-relative file path to a physical path.
    /// </summary>
    public class B_PromotionConfig : System.Web.UI.Page
    {
        /// <summary>
        /// Get fills this instance in place and returns it, so every Get on the same object hands
        /// back this one instance, overwritten each time; Update's parameter of the same name hides
        /// it.
        /// </summary>
        M_PromotionConfig m_PromotionConfig = new M_PromotionConfig();
        /// <summary>
        /// Both methods reuse this one document, and each call's Load replaces what the previous
        /// call loaded. With XmlResolver set to null, external resources the file refers to, such
        /// as a DTD, are not fetched during Load.
        /// </summary>
        XmlDocument xmlDocument = new XmlDocument { XmlResolver = null };

        /// <summary>
        /// Copies every listed property of the given model into the file. It returns true once Load
        /// and Save complete; a missing file, malformed XML or a failed write throws instead of
        /// returning false.
        /// </summary>
        public bool Update(M_PromotionConfig m_PromotionConfig)
        {
            // Load and Save here and in Get use the same virtual path, so moving the file means
            // changing all four places.
            xmlDocument.Load(Server.MapPath("/manage/Shop/profile/promotionConfig.xml"));
            // Only top-level nodes are scanned, so settings are found only when Promotion is the
            // root element; with any other root nothing changes, but the file is still saved.
            foreach (XmlNode xmlNode in xmlDocument.ChildNodes)
            {
                if (xmlNode.Name == "Promotion")
                {
                    // Only direct children of Promotion count, and their order does not matter. If
                    // a name appears twice, each copy gets the same value.
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        // The switch compares names case-sensitively, so an element spelled with
                        // different case is skipped without error.
                        switch (childNode.Name)
                        {
                            case "IsCPM":
                                // bool.ToString writes the flags as True or False, the text Get
                                // later passes to DataConverter.CBool.
                                childNode.InnerText = m_PromotionConfig.IsCPM.ToString();
                                break;
                            case "IsClick":
                                childNode.InnerText = m_PromotionConfig.IsClick.ToString();
                                break;
                            case "IsSale":
                                childNode.InnerText = m_PromotionConfig.IsSale.ToString();
                                break;
                            case "IsGuide":
                                childNode.InnerText = m_PromotionConfig.IsGuide.ToString();

                                break;
                            case "CookieDeadline":
                                // CookieDeadline, SLayerNum and CLayerNum are ints and are stored
                                // as plain integer text, which Get reads back with
                                // DataConverter.CLng.
                                childNode.InnerText = m_PromotionConfig.CookieDeadline.ToString();
                                break;
                            case "SLayerNum":
                                childNode.InnerText = m_PromotionConfig.SLayerNum.ToString();
                                break;
                            case "SaleMethod":
                                // SaleMethod and SaleMethod2 are strings, and ToString is called
                                // on them, so a null value throws a NullReferenceException before
                                // anything is saved; callers must set both when the file has these
                                // elements.
                                childNode.InnerText = m_PromotionConfig.SaleMethod.ToString();
                                break;
                            case "SaleMethod2":
                                childNode.InnerText = m_PromotionConfig.SaleMethod2.ToString();
                                break;
                            case "SLayer_1":
                                // The ten SLayer doubles are the percentage rates that
                                // CommonData.GetTi applies to settled order amounts, one rate per
                                // referral level.
                                childNode.InnerText = m_PromotionConfig.SLayer_1.ToString();
                                break;
                            case "SLayer_2":
                                childNode.InnerText = m_PromotionConfig.SLayer_2.ToString();
                                break;
                            case "SLayer_3":
                                childNode.InnerText = m_PromotionConfig.SLayer_3.ToString();
                                break;
                            case "SLayer_4":
                                childNode.InnerText = m_PromotionConfig.SLayer_4.ToString();
                                break;
                            case "SLayer_5":
                                childNode.InnerText = m_PromotionConfig.SLayer_5.ToString();
                                break;
                            case "SLayer_6":
                                childNode.InnerText = m_PromotionConfig.SLayer_6.ToString();
                                break;
                            case "SLayer_7":
                                childNode.InnerText = m_PromotionConfig.SLayer_7.ToString();
                                break;
                            case "SLayer_8":
                                childNode.InnerText = m_PromotionConfig.SLayer_8.ToString();
                                break;
                            case "SLayer_9":
                                childNode.InnerText = m_PromotionConfig.SLayer_9.ToString();
                                break;
                            case "SLayer_10":
                                childNode.InnerText = m_PromotionConfig.SLayer_10.ToString();
                                break;
                            case "CLayerNum":
                                // CLayerNum tells CommonData how many of the ten CLayer rates that
                                // follow it to apply; the file may hold all ten even when fewer
                                // are used.
                                childNode.InnerText = m_PromotionConfig.CLayerNum.ToString();
                                break;
                            case "CLayer_1":
                                childNode.InnerText = m_PromotionConfig.CLayer_1.ToString();
                                break;
                            case "CLayer_2":
                                childNode.InnerText = m_PromotionConfig.CLayer_2.ToString();
                                break;
                            case "CLayer_3":
                                childNode.InnerText = m_PromotionConfig.CLayer_3.ToString();
                                break;
                            case "CLayer_4":
                                childNode.InnerText = m_PromotionConfig.CLayer_4.ToString();
                                break;
                            case "CLayer_5":
                                childNode.InnerText = m_PromotionConfig.CLayer_5.ToString();
                                break;
                            case "CLayer_6":
                                childNode.InnerText = m_PromotionConfig.CLayer_6.ToString();
                                break;
                            case "CLayer_7":
                                childNode.InnerText = m_PromotionConfig.CLayer_7.ToString();
                                break;
                            case "CLayer_8":
                                childNode.InnerText = m_PromotionConfig.CLayer_8.ToString();
                                break;
                            case "CLayer_9":
                                childNode.InnerText = m_PromotionConfig.CLayer_9.ToString();
                                break;
                            case "CLayer_10":
                                childNode.InnerText = m_PromotionConfig.CLayer_10.ToString();
                                break;
                            case "GuideMoney":
                                // GuideMoney is the fixed amount that CommonData.GetGuide
                                // multiplies by the number of users whose parent is the given
                                // user.
                                childNode.InnerText = m_PromotionConfig.GuideMoney.ToString();
                                break;
                        }
                    }
                }
            }
            xmlDocument.Save(Server.MapPath("/manage/Shop/profile/promotionConfig.xml"));
            return true;

        }
        /// <summary>
        /// Reads the settings into the shared model field and returns it. The field is not reset
        /// first, so a property whose element is missing keeps the value from an earlier Get on
        /// this object, or its default (false, 0 or null) on a new object.
        /// </summary>
        public M_PromotionConfig Get()
        {
            xmlDocument.Load(Server.MapPath("/manage/Shop/profile/promotionConfig.xml"));
            // Same root check as Update: when the root is not Promotion, the model comes back
            // unchanged.
            foreach (XmlNode xmlNode in xmlDocument.ChildNodes)
            {
                if (xmlNode.Name == "Promotion")
                {
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        switch (childNode.Name)
                        {
                            case "IsCPM":
                                m_PromotionConfig.IsCPM = DataConverter.CBool(childNode.InnerText);
                                break;
                            case "IsClick":
                                m_PromotionConfig.IsClick = DataConverter.CBool(childNode.InnerText);
                                break;
                            case "IsSale":
                                m_PromotionConfig.IsSale = DataConverter.CBool(childNode.InnerText);
                                break;
                            case "IsGuide":
                                m_PromotionConfig.IsGuide = DataConverter.CBool(childNode.InnerText); 
                                break;
                            case "CookieDeadline":
                                // SLayerNum and CLayerNum become loop bounds in CommonData that
                                // index ten rate slots, so they should stay between 0 and 10.
                                m_PromotionConfig.CookieDeadline = DataConverter.CLng(childNode.InnerText); 
                                break;
                            case "SLayerNum":
                                m_PromotionConfig.SLayerNum = DataConverter.CLng(childNode.InnerText); 
                                break;
                            case "SaleMethod":
                                m_PromotionConfig.SaleMethod = childNode.InnerText; 
                                break;
                            case "SaleMethod2":
                                m_PromotionConfig.SaleMethod2 = childNode.InnerText; 
                                break;
                            case "SLayer_1":
                                // CDouble parses each rate. SLayer_n is the sales percentage for
                                // level n, and CLayer_n is the amount paid per click at level n.
                                m_PromotionConfig.SLayer_1 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_2":
                                m_PromotionConfig.SLayer_2 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_3":
                                m_PromotionConfig.SLayer_3 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_4":
                                m_PromotionConfig.SLayer_4 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_5":
                                m_PromotionConfig.SLayer_5 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_6":
                                m_PromotionConfig.SLayer_6 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_7":
                                m_PromotionConfig.SLayer_7 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_8":
                                m_PromotionConfig.SLayer_8 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_9":
                                m_PromotionConfig.SLayer_9 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "SLayer_10":
                                m_PromotionConfig.SLayer_10 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayerNum":
                                m_PromotionConfig.CLayerNum = DataConverter.CLng(childNode.InnerText); 
                                break;
                            case "CLayer_1":
                                m_PromotionConfig.CLayer_1 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_2":
                                m_PromotionConfig.CLayer_2 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_3":
                                m_PromotionConfig.CLayer_3 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_4":
                                m_PromotionConfig.CLayer_4 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_5":
                                m_PromotionConfig.CLayer_5 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_6":
                                m_PromotionConfig.CLayer_6 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_7":
                                m_PromotionConfig.CLayer_7 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_8":
                                m_PromotionConfig.CLayer_8 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_9":
                                m_PromotionConfig.CLayer_9 = DataConverter.CDouble(childNode.InnerText); 
                                break;
                            case "CLayer_10":
                                m_PromotionConfig.CLayer_10 = DataConverter.CDouble(childNode.InnerText);
                                break;
                            case "GuideMoney":
                                m_PromotionConfig.GuideMoney = DataConverter.CDouble(childNode.InnerText); 
                                break;
                        }
                    }
                }
            }
            // Get also saves the document it has just loaded back to the same path, so reading the
            // settings needs write access to the file.
            xmlDocument.Save(Server.MapPath("/manage/Shop/profile/promotionConfig.xml"));
            // The caller gets the shared field instance, not a copy, so changes the caller makes
            // stay visible on this object until the next Get overwrites them.
            return m_PromotionConfig;
        }
    }
}
