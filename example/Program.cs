/*
 * Walks one product through the library's entity helpers: a cleaned copy is made from untidy
 * input, pushed onto a stored record with an update stamp, and compared back; then a month-name
 * date is pulled out of free text and printed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Cherry.Extension;

var input = new Product { Name = "  Green tea  ", Code = " gt-01 ", Note = "   ", Price = 4.5m };
var copy = input.CopyValueTypes();
Console.WriteLine($"CopyValueTypes: Name='{copy.Name}' Code='{copy.Code}' Note={(copy.Note == null ? "null" : $"'{copy.Note}'")}");

var stored = new Product { Name = "Green tea", Code = "GT-01", Price = 4.0m };
// Prices differ (4.5 against 4.0), so the update changes a value and stamps UpdatedUser and
// UpdatedUtc.
copy.UpdateValuePropertiesTo(stored, updateUser: "alice");
Console.WriteLine($"UpdateValuePropertiesTo: Price={stored.Price} UpdatedUser={stored.UpdatedUser} UpdatedUtc={stored.UpdatedUtc?.ToIsoFullDateString()}");
Console.WriteLine($"IsEntitySameValue afterwards: {copy.IsEntitySameValue(stored)}");

var found = DateTimeExt.FindDateTime("The order shipped on Dec 24, 2026 from Osaka.");
Console.WriteLine($"FindDateTime: {found?.ToIsoDateOnlyString()}");

public class Product
{
    [Required]
    public string Name { get; set; }
    [Required]
    public string Code { get; set; }
    public string Note { get; set; }
    public decimal Price { get; set; }
    public string UpdatedUser { get; set; }
    public DateTime? UpdatedUtc { get; set; }
}
