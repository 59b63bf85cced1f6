/*
 * Test fixtures for the object helpers. [Required] decides whether a blank string is trimmed to
 * empty or set to null, and Order mixes scalars, nullable values, a related Customer, a list of
 * lines, audit id and name pairs and a DateTimeOffset so the helpers meet varied kinds of member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Cherry.Extension.Tests
{
    public class Customer
    {
        public int? Id { get; set; }
        [Required]
        public string Code { get; set; }
    }

    public class Order
    {
        public long Id { get; set; }
        [Required]
        public string Name { get; set; }
        public string Code { get; set; }
        public string Note { get; set; }
        public int Quantity { get; set; }
        public decimal? Price { get; set; }
        public DateTime? ShippedUtc { get; set; }
        public string UpdatedUser { get; set; }
        public DateTime? UpdatedUtc { get; set; }
        public int? CustomerId { get; set; }
        public string CustomerCode { get; set; }
        public Customer Customer { get; set; }
        public List<OrderLine> Lines { get; set; }
        public long? CreatedId { get; set; }
        public string CreatorName { get; set; }
        public long? UpdatedId { get; set; }
        public string UpdaterName { get; set; }
        public string IdentityNumber { get; set; }
        public List<string> Tags { get; set; }
        public DateTimeOffset? PaidUtc { get; set; }
    }

    public class OrderLine
    {
        public long Id { get; set; }
        /// <summary>
        /// Points back at the owning order, forming a cycle that the serialise, clone and
        /// ToLocalDates tests run against.
        /// </summary>
        public Order Order { get; set; }
        public DateTime? ShippedUtc { get; set; }
        public long? CreatedId { get; set; }
        public string CreatorName { get; set; }
    }
}
