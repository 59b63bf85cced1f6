/*
 * Unit tests for the object extensions. Most tests build an Order from NewOrder, run one helper
 * and assert both the changed object and what was left alone, covering JSON reading, cloning,
 * string cleaning, copying values between entities with change detection and audit stamps,
 * property access by name, time-zone conversion over object graphs, user-name filling and loose
 * parsing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cherry.Extension.Tests
{
    public class ObjectTests
    {
        /// <summary>
        /// A fresh order per call, so tests that mutate it share nothing; ShippedUtc carries the
        /// Utc kind.
        /// </summary>
        private static Order NewOrder() => new Order
        {
            Id = 1, Name = "Tea", Code = "T1", Quantity = 2, Price = 4.5m,
            ShippedUtc = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc)
        };

        [Fact]
        public void JTokens_ReadAsTextAndNumbers()
        {
            // "price" is text yet reads as a decimal, and 9,000,000,000 exceeds the Int32 maximum
            // of 2,147,483,647, so it needs ToInt64.
            var json = JObject.Parse("{ \"name\": \" Tea \", \"price\": \"4.5\", \"qty\": 7, \"big\": 9000000000 }");
            Assert.Equal("Tea", json["name"].ToText());
            Assert.Equal(4.5m, json["price"].ToDecimal());
            Assert.Equal(7, json["qty"].ToInt32());
            Assert.Equal(9000000000L, json["big"].ToInt64());
            // A missing key yields a null token, read as empty text or a null number.
            Assert.Equal(string.Empty, json["none"].ToText());
            Assert.Null(json["none"].ToInt32());
        }

        [Fact]
        public void JTokens_ThrowFormatExceptionOnText()
        {
            var json = JObject.Parse("{ \"name\": \"Tea\" }");
            // Unlike the loose string conversions further down, non-numeric text throws rather
            // than giving null.
            Assert.Throws<FormatException>(() => json["name"].ToDecimal());
            Assert.Throws<FormatException>(() => json["name"].ToInt32());
        }

        [Fact]
        public void Json_SerialisesComparesAndClones()
        {
            var order = NewOrder();
            order.Customer = new Customer { Id = 3, Code = "C3" };
            order.Lines = new List<OrderLine> { new OrderLine { Id = 5, Order = order } };
            var json = order.SerializeJsonString();
            // Properties come out in declaration order, null members such as Note are left out,
            // and the Utc time is written without a zone marker; the call completes even though
            // the line points back at the order.
            Assert.StartsWith("{\"Id\":1,\"Name\":\"Tea\",\"Code\":\"T1\",\"Quantity\":2,\"Price\":4.5,\"ShippedUtc\":\"2026-01-01T00:00:00\",", json);
            Assert.DoesNotContain("Note", json);

            var clone = order.Clone();
            // The clone is deep: its Customer is a new instance with the same values.
            Assert.NotSame(order.Customer, clone.Customer);
            Assert.Equal("C3", clone.Customer.Code);
            Assert.Equal(5, clone.Lines[0].Id);
            Assert.True(order.HasSameValueObject(clone));
            clone.Customer.Code = "C4";
            // The comparison reaches into related objects, so one changed customer code makes the
            // orders differ.
            Assert.False(order.HasSameValueObject(clone));
        }

        [Fact]
        public void Types_AreClassified()
        {
            Assert.True(typeof(string).IsString());
            Assert.False(typeof(int).IsString());
            Assert.True(typeof(bool).IsValueType());
            // Nullable value types count as value types; classes do not.
            Assert.True(typeof(decimal?).IsValueType());
            Assert.False(typeof(Customer).IsValueType());
            Assert.True(typeof(DateTime?).IsDateTimeType());
            Assert.False(typeof(decimal).IsDateTimeType());
            Assert.True(typeof(long).IsIntType());
            Assert.False(typeof(decimal).IsIntType());
            Assert.True(typeof(decimal?).IsDecimalType());
            Assert.False(typeof(int).IsDecimalType());
        }

        [Fact]
        public void TouchStringTypes_CleansStrings()
        {
            var order = new Order { Name = "  Tea  ", Code = " t1 ", Note = "   ", Tags = new List<string> { " a " } };
            order.TouchStringTypes();
            // Only string properties are cleaned; strings inside a list keep their spaces.
            Assert.Equal(new[] { " a " }, order.Tags);
            Assert.Equal("Tea", order.Name);
            Assert.Equal("T1", order.Code);
            Assert.Null(order.Note);
        }

        [Fact]
        public void TouchStringTypes_RequiredTrimmedOptionalBlankToNullCodeUpperCased()
        {
            var order = new Order { Name = "   ", Code = "   ", Note = " a b " };
            order.TouchStringTypes();
            // Required Name becomes empty, optional Code becomes null, inner spaces in Note stay,
            // and Code is upper-cased on both Order and Customer whether required or not.
            Assert.Equal(string.Empty, order.Name);
            Assert.Null(order.Code);
            Assert.Equal("a b", order.Note);

            var customer = new Customer { Code = " c3 " };
            customer.TouchStringTypes();
            Assert.Equal("C3", customer.Code);
        }

        [Fact]
        public void CopyValueTypes_CopiesScalarsAndCleansCopyOnly()
        {
            var source = NewOrder();
            source.Name = " Tea ";
            source.Customer = new Customer { Id = 3 };
            source.Tags = new List<string> { "a" };
            var copy = source.CopyValueTypes();
            // Cleaning applies to the copy, not the source; passing false skips it.
            Assert.Equal("Tea", copy.Name);
            Assert.Equal(" Tea ", source.Name);
            Assert.Equal(4.5m, copy.Price);
            Assert.Equal(source.ShippedUtc, copy.ShippedUtc);
            // Reference properties such as Customer are not copied.
            Assert.Null(copy.Customer);
            Assert.Equal(" Tea ", source.CopyValueTypes(false).Name);
        }

        [Fact]
        public void FillEmptyValueFromSource_FillsEmptyAndSetNullClearsNullables()
        {
            var target = new Order { Name = "Mine" };
            target.FillEmptyValueFromSource(NewOrder());
            Assert.Equal("Mine", target.Name);
            Assert.Equal("T1", target.Code);
            Assert.Equal(4.5m, target.Price);
            // Only empty members are filled: Name stays, Code and Price come from the source, and
            // the non-nullable Quantity at 0 is not treated as empty.
            Assert.Equal(0, target.Quantity);

            target.SetNullAllNullableValues();
            // Nullable values are cleared while strings such as Name stay.
            Assert.Null(target.Price);
            Assert.Null(target.ShippedUtc);
            Assert.Equal("Mine", target.Name);
        }

        [Fact]
        public void FillEmptyValueFromSource_ThrowsOnNull()
        {
            // Null input raises NoNullAllowedException, not ArgumentNullException.
            Assert.Throws<NoNullAllowedException>(() => new Order().FillEmptyValueFromSource(null));
            Assert.Throws<NoNullAllowedException>(() => ((Order)null).SetNullAllNullableValues());
        }

        [Fact]
        public void CopyValueTypesWithRelations_FillsIdAndCodeFromRelated()
        {
            var source = NewOrder();
            source.CustomerCode = "OLD";
            source.Customer = new Customer { Id = 7, Code = "A1" };
            var copy = source.CopyValueTypesWithRelations();
            // The related Customer supplies CustomerId and CustomerCode, overriding the source's
            // own "OLD"; with no Customer the own value is kept.
            Assert.Equal(7, copy.CustomerId);
            Assert.Equal("A1", copy.CustomerCode);
            Assert.Equal("Tea", copy.Name);
            Assert.Null(copy.Customer);

            source.Customer = null;
            Assert.Equal("OLD", source.CopyValueTypesWithRelations().CustomerCode);
        }

        [Fact]
        public void SyncAllValuePropertiesTo_ReportsChange()
        {
            var target = new Order();
            // The result reports whether any value changed: true on first sync, false when
            // repeated, and false rather than an exception for a null target.
            Assert.True(NewOrder().SyncAllValuePropertiesTo(target));
            Assert.Equal(1, target.Id);
            Assert.Equal(4.5m, target.Price);
            Assert.False(NewOrder().SyncAllValuePropertiesTo(target));
            Assert.False(NewOrder().SyncAllValuePropertiesTo(null));
        }

        [Fact]
        public void UpdateValuePropertiesTo_UpdatesAndStamps()
        {
            var target = new Order { Id = 9 };
            Assert.False(NewOrder().IsEntitySameValue(target));
            NewOrder().UpdateValuePropertiesTo(target, updateUser: "alice");
            Assert.Equal(4.5m, target.Price);
            Assert.Equal("alice", target.UpdatedUser);
            // UpdatedUtc is stamped with the current UTC time.
            Assert.InRange(target.UpdatedUtc.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            // Target keeps Id 9 and differs in UpdatedUser, yet the orders now compare equal, so
            // key and audit members are left out of the comparison.
            Assert.True(NewOrder().IsEntitySameValue(target));

            var numbered = new Order { IdentityNumber = "P-7" };
            // IdentityNumber is copied and compared like any other value, unlike Id.
            Assert.False(numbered.IsEntitySameValue(target));
            numbered.UpdateValuePropertiesTo(target);
            Assert.Equal("P-7", target.IdentityNumber);
        }

        [Fact]
        public void UpdateValuePropertiesTo_SkipsKeysAuditAndIgnoreListAndStampsOnlyOnChangeWithUser()
        {
            var source = NewOrder();
            source.Note = "n";
            source.UpdatedUser = "bob";
            var target = new Order { Id = 9 };
            source.UpdateValuePropertiesTo(target, new[] { "Note" });
            Assert.Equal(9, target.Id);
            Assert.Null(target.Note);
            // The source's UpdatedUser "bob" is not copied, and with no user given nothing is
            // stamped.
            Assert.Null(target.UpdatedUser);
            Assert.Equal("Tea", target.Name);
            Assert.True(source.IsEntitySameValue(target, new[] { "Note" }));
            Assert.False(source.IsEntitySameValue(target));

            source.UpdateValuePropertiesTo(target, new[] { "Note" }, "alice");
            // The second call finds nothing to change, so even with a user no stamp is written.
            Assert.Null(target.UpdatedUser);
        }

        [Fact]
        public void IsEntitySameValue_FalseWhenEitherSideIsNull()
        {
            Assert.False(NewOrder().IsEntitySameValue(null));
            Assert.False(((Order)null).IsEntitySameValue(NewOrder()));
        }

        [Fact]
        public void Properties_ReadAndWrittenByName()
        {
            var order = NewOrder();
            Assert.True(order.HasProperty("Price"));
            Assert.False(order.HasProperty("Missing"));
            Assert.Equal("Tea", order.GetPropertyValue("Name"));
            // Unknown names read as null, and writing one is silently ignored.
            Assert.Null(order.GetPropertyValue("Missing"));
            order.SetPropertyValue("Name", "Coffee");
            order.SetPropertyValue("Missing", 1);
            Assert.Equal("Coffee", order.Name);
        }

        [Fact]
        public void ToLocalDates_ConvertsUtcDates()
        {
            var order = NewOrder();
            order.UpdatedUtc = new DateTime(2026, 6, 1, 12, 0, 0);
            var paid = new DateTimeOffset(2026, 6, 1, 12, 0, 0, TimeSpan.Zero);
            order.PaidUtc = paid;
            order.ToLocalDates("Asia/Tokyo");
            Assert.Equal(paid, order.PaidUtc);
            Assert.Equal(new DateTime(2026, 1, 1, 9, 0, 0), order.ShippedUtc);
            // UpdatedUtc has Unspecified kind yet is still read as UTC, 12:00 becoming 21:00; the
            // DateTimeOffset PaidUtc is left unchanged.
            Assert.Equal(new DateTime(2026, 6, 1, 21, 0, 0), order.UpdatedUtc);
        }

        [Fact]
        public void ToLocalDates_FollowsListsAndStopsOnBackReference()
        {
            var order = NewOrder();
            order.Lines = new List<OrderLine>
            {
                new OrderLine { Order = order, ShippedUtc = new DateTime(2026, 2, 1, 0, 0, 0) },
                new OrderLine { Order = order, ShippedUtc = new DateTime(2026, 2, 1, 0, 0, 0) }
            };
            order.ToLocalDates("Asia/Tokyo");
            // Each line is shifted once (00:00 to 09:00, not 18:00), and the back-reference does
            // not convert the order a second time.
            Assert.Equal(new DateTime(2026, 2, 1, 9, 0, 0), order.Lines[0].ShippedUtc);
            Assert.Equal(new DateTime(2026, 2, 1, 9, 0, 0), order.Lines[1].ShippedUtc);
            Assert.Equal(new DateTime(2026, 1, 1, 9, 0, 0), order.ShippedUtc);
        }

        [Fact]
        public void FillUserNames_CollectsIdsThenFillsNames()
        {
            var order = NewOrder();
            order.CreatedId = 10;
            order.UpdatedId = 11;
            order.Lines = new List<OrderLine> { new OrderLine { Order = order, CreatedId = 20 }, new OrderLine { CreatedId = 21 } };

            var ids = new Dictionary<long, string> { [-1] = string.Empty };
            order.FillUserNames(ids);
            // With only the -1 entry present, ids are collected rather than names filled; the
            // lines' ids come before the order's own, and the second line, which has no Order, is
            // still reached.
            Assert.Equal(new[] { -1L, 20, 21, 10, 11 }, ids.Keys);
            Assert.Equal("1", ids[20]);
            Assert.Null(order.CreatorName);
            Assert.Equal(new[] { "CreatedId", "UpdatedId" }, ObjectExt.AuditProperties.Keys);

            order.FillUserNames(new Dictionary<long, string> { [10] = "Ann", [20] = "Bob", [21] = "Cy" });
            Assert.Equal("Ann", order.CreatorName);
            Assert.Equal("Bob", order.Lines[0].CreatorName);
            Assert.Equal("Cy", order.Lines[1].CreatorName);
            // Names are filled where the dictionary has the id; UpdatedId 11 is absent, so
            // UpdaterName stays null.
            Assert.Null(order.UpdaterName);
        }

        [Fact]
        public void LooseConversions_GiveNullWhenNotParsed()
        {
            Assert.Equal("x", "  x ".ToTrimString());
            Assert.Equal(string.Empty, ((object)null).ToTrimString());
            Assert.Equal(new DateTime(2026, 12, 24), " 2026-12-24 ".ToDateTime());
            Assert.Null("soon".ToDateTime());
            Assert.Equal(12, " 12 ".ToInt32());
            // Failed parses give null: "12.5" is not a whole number and 9,000,000,000 overflows
            // Int32.
            Assert.Null("12.5".ToInt32());
            Assert.Equal(9000000000L, "9000000000".ToInt64());
            Assert.Null("9000000000".ToInt32());
        }

        [Fact]
        public void NullGuards()
        {
            Order none = null;
            var order = NewOrder();
            Assert.True(none.IsNull());
            Assert.True(order.IsNotNull());
            Assert.Same(order, order.ThrowIfNull("order"));
            Assert.Equal("order", Assert.Throws<ArgumentNullException>(() => none.ThrowIfNull("order")).ParamName);
            // A new Customer has both Id and Code null.
            Assert.True(new Customer().AreAllPropertiesNull());
            Assert.False(new Customer { Code = "C" }.AreAllPropertiesNull());
        }
    }
}
