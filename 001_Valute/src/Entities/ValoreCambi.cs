/*
 * One chart point: a label string, its original date and a double value; the two-argument
 * constructor leaves DataOriginale unset.
 */
using System;

namespace Valute.Entities
{
    public class ValoreCambi
    {
        public string Data { get; set; }

        public DateTime DataOriginale { get; set; }

        public double Value { get; set; }

        public ValoreCambi() { }

        public ValoreCambi(string name, double value)
        {
            Data = name;
            Value = value;
        }


    }
}
