using System;
using VelreRa.Util;
using Xunit;

namespace DorvaLin.Tests
{
    public class VelreRaTests
    {
        [Fact]
        public void KeyValuePairParserReadsTrimmedPairsAndRejectsAnEmptyValue()
        {
            var parser = new KeyValuePairParser(';', '=');
            parser.Parse("formatFilter=Presentation;   assocs=typedRef;    display=tree");

            Assert.Equal("Presentation", parser["formatFilter"]);
            Assert.Equal("tree", parser["display"]);
            Assert.Equal(string.Empty, parser["xxx"]);
            Assert.Throws<ArgumentException>(() => new KeyValuePairParser(';', '=').Parse("key="));
        }

        [Fact]
        public void SearchTermMatcherTreatsStarAndPercentAsWildcards()
        {
            Assert.True(new SearchTermMatcher("Mey*GmbH").DoesMatchSearchTerm("Meyer Consulting GmbH"));
            Assert.True(new SearchTermMatcher("mey%").DoesMatchSearchTerm("Meyer"));
            Assert.False(new SearchTermMatcher("Mey*GmbH").DoesMatchSearchTerm("Meyer AG"));
        }
    }
}
