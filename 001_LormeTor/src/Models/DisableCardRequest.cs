/*
 * Plain data holder for a card number and an integer type code.
 */
using System;

namespace LormeTor.Models
{
    public class DisableCardRequest
    {
        public string CardNumber { get; set; }
        public int Type { get; set; }
    }
}
