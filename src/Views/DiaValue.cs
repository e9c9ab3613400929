using System;

namespace PetHealthManager.Views
{
    /// <summary>
    /// One point of the weight diagram.
    /// </summary>
    public class DiaValue
    {
        public int Value { get; set; }
        public DateTime DateTime { get; set; }
    }
}
