/*
 * Plain data holder carrying a single Type string.
 */
using System;

namespace LormeTor.Models
{
    public class FavRequest
    {
        public string Type { get; set; }
    }
}
