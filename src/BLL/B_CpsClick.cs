/*
 * Records one promotion click by passing the model to the data layer insert and returning that
 * call's result.
 */
using EvreTix.Promotion.Model;
using EvreTix.Promotion.SQLDAL;

namespace EvreTix.Promotion.BLL
{
	public class B_CpsClick
	{
        SD_CpsClick sd_CpsClick = new SD_CpsClick();

        public bool Count(M_CpsClick m_CpsClick)
        {
            return sd_CpsClick.Add(m_CpsClick);
        }
    }
}
