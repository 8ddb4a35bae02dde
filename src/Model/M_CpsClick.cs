/*
 * Holds one recorded promotion click. The constructor stamps CreateTime with the local current
 * time, so callers get a timestamp without setting it.
 */
using System;
namespace EvreTix.Promotion.Model
{
    public class M_CpsClick
    {
        public int ID
        {
            get;
            set;
        }
        public int UserID
        {
            get;
            set;
        }
        public string PromotionCode
        {
            get;
            set;
        }
        public int Traffic
        {
            get;
            set;
        }
        public string IP
        {
            get;
            set;
        }
        public DateTime CreateTime
        {
            get;
            set;
        }
        public M_CpsClick()
        {
            this.CreateTime = DateTime.Now;
        }
    }
}
