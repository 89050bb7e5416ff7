/*
 * Holds one purchase record: the book's ID and file name, a key and a date.
 */
using System;

namespace Reader.Models
{
    public class Receipt
    {
        public int ID { get; set; }
        public string Filename { get; set; }
        public string Key { get; set; }
        public DateTime Date { get; set; }
    }
}
