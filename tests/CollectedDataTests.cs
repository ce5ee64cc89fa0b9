using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using GartaRa.Data.CollectedData;
using Xunit;

public class CollectedDataTests
{
    [Fact]
    public void CopyIntoANewPollCarriesTheLastReadingButNotItsId()
    {
        var ip = IPAddress.Parse("127.0.0.11");
        var last = new PrinterPollResult(1, 7, ip, "public")
        {
            Id = 42,
            SerialNumber = "SN-1",
            Model = "Colour 9000",
            MacAddress = PhysicalAddress.Parse("00-11-22-33-44-55"),
            MacAddresses = new[] { "001122334455/eth0" },
            MeterTime = new DateTime(2026, 1, 2, 3, 4, 5),
            IsColor = true,
            A3PrintBwIncludedInTotals = true,
            PrintTotal = 1000,
            ColorTotal = 400,
            EngineColor = 7,
            TonerLevelBlack = new MeterReading<int>("1.3.6.1.2.1.43.11.1.1.9.1.1", 55),
            Supplies = new List<PrinterSupply> { new PrinterSupply { Index = 1, Level = 55 } },
            Covers = new List<PrinterCover> { new PrinterCover { Status = 3 } }
        };

        var copy = new PrinterPollResult(2, 7, ip, "public", last);

        Assert.Equal(2, copy.PollId);
        Assert.Null(copy.Id);
        Assert.Equal("SN-1", copy.SerialNumber);
        Assert.Equal("Colour 9000", copy.Model);
        Assert.Equal(last.MacAddress, copy.MacAddress);
        Assert.Equal(last.MacAddresses, copy.MacAddresses);
        Assert.Equal(last.MeterTime, copy.MeterTime);
        Assert.True(copy.IsColor);
        Assert.True(copy.A3PrintBwIncludedInTotals);
        Assert.Equal(1000, copy.PrintTotal);
        Assert.Equal(400, copy.ColorTotal);
        Assert.Equal(7, copy.EngineColor);
        Assert.Equal(55, copy.TonerLevelBlack.Value);
        Assert.Null(copy.TonerLevelCyan.Value);
        Assert.Single(copy.Supplies);
        Assert.Equal(55, copy.Supplies[0].Level);
        Assert.Single(copy.Covers);
        Assert.Empty(copy.Alerts);
    }
}
