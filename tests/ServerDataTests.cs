using System;
using System.Collections.Generic;
using System.Net;
using Server.Data;
using Server.Data.Dto;
using Server.Data.PollTasks;
using Server.Data.PollTasks.Config;
using Xunit;

public class ServerDataTests
{
    [Fact]
    public void PollTaskConfigParsesTheMeterNameIntoTheEnum()
    {
        var task = new PollTaskDefinition { Type = PollTaskType.MeterFromOid };
        task.ConfigFields.Add(new ConfigField { Name = "Oid", Value = "1.3.6.1.2.1.43.11.1.1.9.1.1" });
        task.ConfigFields.Add(new ConfigField { Name = "PrinterField", Value = "TonerLevelBlack" });
        task.ConfigFields.Add(new ConfigField { Name = "IncludeInTotals", Value = "True" });

        var config = task.GetConfig<MeterFromOidConfig>();

        Assert.Equal(PrinterMeter.TonerLevelBlack, config.Meter);
        Assert.Equal("1.3.6.1.2.1.43.11.1.1.9.1.1", config.Oid);
        Assert.True(config.IncludeInTotals);
    }

    [Fact]
    public void AnEqualFetchedLocationIsNoChange()
    {
        Assert.Equal(NewLocationDto(), NewLocationDto());
    }

    [Fact]
    public void AChangedPollingPeriodIsAChange()
    {
        var changed = NewLocationDto();
        changed.Pooling.PeriodMin = 30;

        Assert.NotEqual(NewLocationDto(), changed);
    }

    [Fact]
    public void LocationDtoCopiesTheEntity()
    {
        var location = new Location
        {
            Name = "Office",
            Identifier = new Guid("5f0c8a4e-1d2b-4c3a-9e7f-0a1b2c3d4e5f"),
            Company = new Company { Name = "Company", Code = "C1", ApiKey = "key" },
            Pooling = new PollingSettings { PeriodMin = 60 },
            Reporting = new ReportingSettings { PeriodMin = 1440 },
            Discovery = new DiscoverySettings { PeriodMin = 120, ScannedIps = new List<IpRange>(), ScannedDnsNames = new List<string>() },
            ThroughputUsage = ThroughputUsage.VeryHigh,
            UsmPasswordHash = "hash",
            UsmPasswordSalt = "salt",
        };

        var dto = new LocationDto(location);

        Assert.Equal("Office", dto.Name);
        Assert.Equal(location.Identifier, dto.Identifier);
        Assert.Equal(new CompanyDto { Name = "Company", Code = "C1" }, dto.Company);
        Assert.Equal("key", dto.ApiKey);
        Assert.Same(location.Pooling, dto.Pooling);
        Assert.Same(location.Reporting, dto.Reporting);
        Assert.Equal(120, dto.Discovery.PeriodMin);
        Assert.Equal(ThroughputUsage.VeryHigh, dto.ThroughputUsage);
        Assert.Equal("salt", dto.UsmPasswordSalt);
    }

    [Fact]
    public void DiscoveryToDtoCopiesRangesAndNamesIntoNewLists()
    {
        var settings = new DiscoverySettings
        {
            EnabledMon = true,
            PeriodMin = 120,
            ScannedIps = new List<IpRange> { new IpRange { IpFrom = IPAddress.Parse("127.0.0.10"), IpTo = IPAddress.Parse("127.0.0.13") } },
            ScannedDnsNames = new List<string> { "localhost" },
        };

        var dto = settings.ToDto();
        settings.ScannedDnsNames.Add("other");

        Assert.True(dto.EnabledMon);
        Assert.Equal(120, dto.PeriodMin);
        Assert.Equal(new IpRangeDto { IpFrom = IPAddress.Parse("127.0.0.10"), IpTo = IPAddress.Parse("127.0.0.13") }, Assert.Single(dto.ScannedIps));
        Assert.Equal(new List<string> { "localhost" }, dto.ScannedDnsNames);
    }

    private static LocationDto NewLocationDto()
    {
        return new LocationDto
        {
            Name = "Office",
            Identifier = new Guid("5f0c8a4e-1d2b-4c3a-9e7f-0a1b2c3d4e5f"),
            Company = new CompanyDto { Name = "Company", Code = "C1" },
            Pooling = new PollingSettings { EnabledMon = true, ActiveFrom = new DateTime(2026, 1, 1), ActiveTo = new DateTime(2027, 1, 1), PeriodMin = 60 },
            Reporting = new ReportingSettings { EnabledFri = true, ActiveFrom = new DateTime(2026, 1, 1), ActiveTo = new DateTime(2027, 1, 1), PeriodMin = 1440 },
            Discovery = new DiscoverySettingsDto { PeriodMin = 120, ScannedDnsNames = new List<string> { "localhost" } },
            ThroughputUsage = ThroughputUsage.Medium,
            Communities = "public",
        };
    }
}
