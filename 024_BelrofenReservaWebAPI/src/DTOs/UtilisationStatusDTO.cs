/*
 * Carries room utilisation counts and derives the in-use percentage from them.
 */
namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class UtilisationStatusDTO
    {
        public int TotalActiveRooms { get; set; }

        public int InUse { get; set; }

        public decimal InUsePerc
        {
            get
            {
                // With zero rooms the percentage is 0 to avoid dividing by zero; for example, 3 in
                // use out of 8 gives 37.50.
                if (this.TotalActiveRooms > 0)
                {
                    return decimal.Round(((decimal)this.InUse/(decimal)this.TotalActiveRooms)*100, 2);
                }

                return 0;
            }
        }
    }
}
