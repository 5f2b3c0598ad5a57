/*
 * A picker choice, returned by both of ISoapService's drop-down list operations.
 */
namespace PelvoVio.Models
{
    public class DropDownItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
        public string Name { get; set; }
    }
}
