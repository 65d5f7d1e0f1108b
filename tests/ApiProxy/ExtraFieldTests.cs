/*
 * Checks how ExtraField.ParseExtraFields turns a semicolon-separated list of FID=value items, each
 * with an optional /type suffix, into typed fields, and which malformed items throw an Exception
 * with which message.
 */
using System;
using ApiProxy.Entry;
using MitaTia.Api.Data;
using Xunit;

namespace Program.Tests.ApiProxy
{
    public class ExtraFieldTests
    {
        [Fact]
        public void ExtraFieldsParseByTheirTypeOrTheFieldTable()
        {
            // The empty item between the two semicolons adds no field, so seven items give six;
            // items without a suffix take their type from the field table, and a prc value carries
            // its base code after the @.
            var fields = ExtraField.ParseExtraFields("1003=IBM;;20401=100;23100/int=5;8107/dbl=1.5;20403/prc=12.5@109;20692/str=A1");

            Assert.Equal(6, fields.Count);
            Assert.Equal("IBM", fields[0].StringValue);
            Assert.Equal(FieldType.IntScalar, fields[1].Type);
            Assert.Equal(100, fields[1].IntValue);
            Assert.Equal(23100, fields[2].FieldInfo.ID);
            Assert.Equal(5, fields[2].IntValue);
            Assert.Equal(1.5, fields[3].DoubleValue);
            Assert.Equal(12.5m, fields[4].PriceValue.DecimalValue);
            Assert.Equal(109, fields[4].PriceValue.BaseCode);
            Assert.Equal("A1", fields[5].StringValue);
            Assert.Empty(ExtraField.ParseExtraFields(null));
        }

        /// <summary>
        /// Each case gives a text fragment the thrown message must contain; the last case is a
        /// price without its @ base code.
        /// </summary>
        [Theory]
        [InlineData("1003", "format")]
        [InlineData("1003=a=b", "format")]
        [InlineData("x=1", "should look like")]
        [InlineData("65432=1", "unable to look up")]
        [InlineData("1003/xyz=1", "unknown field type")]
        [InlineData("20401/int=abc", "of type int")]
        [InlineData("8107/dbl=abc", "of type double")]
        [InlineData("20403/prc=12.5", "of type price")]
        public void MalformedExtraFieldsAreRejected(string text, string message)
        {
            var ex = Assert.Throws<Exception>(() => ExtraField.ParseExtraFields(text));
            Assert.Contains(message, ex.Message);
        }
    }
}
