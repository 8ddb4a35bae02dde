/*
 * Carries the promotion settings kept in the XML file, one property for each element of the same
 * name. CommonData applies the first SLayerNum SLayer rates as percentages of settled order
 * amounts and the first CLayerNum CLayer rates as amounts per click, where each index is one
 * referral level. GuideMoney is paid once for each direct referral. A new instance has every flag
 * false, every number 0 and both SaleMethod strings null.
 */
namespace EvreTix.Promotion.Model
{
    public class M_PromotionConfig
    {
        public bool IsCPM { get; set; }
        public bool IsClick { get; set; }
        public bool IsSale { get; set; }
        public bool IsGuide { get; set; }
        public int CookieDeadline { get; set; }
        public int SLayerNum { get; set; }
        public string SaleMethod { get; set; }
        public string SaleMethod2 { get; set; }
        public double SLayer_1 { get; set; }
        public double SLayer_2 { get; set; }
        public double SLayer_3 { get; set; }
        public double SLayer_4 { get; set; }
        public double SLayer_5 { get; set; }
        public double SLayer_6 { get; set; }
        public double SLayer_7 { get; set; }
        public double SLayer_8 { get; set; }
        public double SLayer_9 { get; set; }
        public double SLayer_10 { get; set; }
        public int CLayerNum { get; set; }
        public double CLayer_1 { get; set; }
        public double CLayer_2 { get; set; }
        public double CLayer_3 { get; set; }
        public double CLayer_4 { get; set; }
        public double CLayer_5 { get; set; }
        public double CLayer_6 { get; set; }
        public double CLayer_7 { get; set; }
        public double CLayer_8 { get; set; }
        public double CLayer_9 { get; set; }
        public double CLayer_10 { get; set; }
        public double GuideMoney { get; set; }
        public M_PromotionConfig()
        { }
    }
}
