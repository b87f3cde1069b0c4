/*
 * Plain data shapes: a code paired with text, and a request carrying text alone.
 */
using Belrofen.Reserva.Model;

namespace Belrofen.Reserva.WebAPI.DTOs
{
    public class ActivationCodeDTO
    {
        public string Code { get; set; }
        public string Text { get; set; }
    }

    public class ActivationCodeRequestDTO
    {
        public string Text { get; set; }
    }
}
