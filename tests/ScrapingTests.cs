using System;
using Xunit;

public class ScrapingTests
{
    [Fact]
    public void DecimalCoordinatesReplyGoesOnToTheRecordStore()
    {
        using (Scene scene = new Scene())
        {
            TestScraping screen = scene.Load<TestScraping>();
            // the record store is not in these sources: reaching it is as far as the handler can go here
            NotSupportedException e = Assert.Throws<NotSupportedException>(() => screen.ParseJsonNumbers("{\"content\":{\"lat\":\"51.5074\",\"lon\":\"-0.1278\",\"zoom\":\"12\"}}", "7"));
            Assert.Equal("The scraping engine's record store is not in these sources.", e.Message);
        }
    }
}
