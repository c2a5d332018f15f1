/*
 * Calls PelmeNo.UriTool.GetQueryString through reflection and checks that the trailing ampersand
 * in ?a=1&b=2& still leaves b with the value 2.
 */
using System;
using System.Collections.Specialized;
using Xunit;

namespace Tests.LegacySystem
{
    public class UriToolTests
    {
        [Fact]
        public void AQueryEndingInAnAmpersandKeepsTheValueOfItsLastKey()
        {
            var query = (NameValueCollection)Type.GetType("PelmeNo.UriTool, Assembly-CSharp").GetMethod("GetQueryString", new[] { typeof(string) }).Invoke(null, new object[] { "?a=1&b=2&" });

            Assert.Equal("2", query["b"]);
        }
    }
}
