/*
 * Reads and writes named configuration entries through the configuration repository. Lookups by
 * name or by Id return small models. Writes change only the Value, plus IsActive in Update, then
 * commit through the unit of work. Every method catches exceptions, logs them and returns the
 * exception message in its Result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Configuration;
using Ghost.Model.Infrastructure;
using Ghost.Repository.Infrastructure;

namespace Ghost.Service.Infrastructure;

public class ConfigurationService : IConfigurationService
{
    private readonly IConfigurationRepository _configurationRepository;
    private readonly ILogManager _logManager;
    private readonly IUnitOfWork _unitOfWork;

    public ConfigurationService(IConfigurationRepository configurationRepository, ILogManager logManager, IUnitOfWork unitOfWork)
    {
        _configurationRepository = configurationRepository;
        _logManager = logManager;
        _unitOfWork = unitOfWork;
    }

    public Result<List<ConfigurationListModel>> GetAll()
    {
        var result = new Result<List<ConfigurationListModel>>();
        try
        {
            // No IsDeleted filter is applied here, so every stored entry is listed with its label
            // and active flag.
            var configurations = _configurationRepository.GetAll().Select(p => new ConfigurationListModel
            {
                Id = p.Id,
                Name = p.Name,
                Value = p.Value,
                IsActive = p.IsActive,
                Label = p.Label
            });
            result.Data = configurations.ToList();
            result.Message = "Konfigurasyonların tümü başarıyla alındı.";
            result.Success = true;
        }
        catch (Exception ex)
        {
            _logManager.Fatal("Konfigurasyonlar alınırken bir hata oluştu!", ex, "");
            result.Message = ex.Message;
        }
        return result;
    }

    public Result<List<ConfigurationClientModel>> GetAllForClients(ClientType clientType)
    {
        var result = new Result<List<ConfigurationClientModel>>();
        // Only entries whose Name exactly matches one of these names are returned to clients;
        // string Equals makes the comparison case-sensitive.
        var clientAssetsNameList = new List<string> { "API_VERSION", "UTILITY", "ELASTIC_URL", "SIGNALR_URL", "SMTP_ADDRESS", "SMTP_PORT", "MAIL_FROM", "SET_INFORMATION" };
        try
        {
            // The first ToList loads all entries into memory, and the name filter then runs in
            // LINQ to Objects. An allowed name with no stored entry is simply missing from the
            // result.
            var configurations = _configurationRepository.GetAll().Select(p => new ConfigurationListModel
            {
                Id = p.Id,
                Name = p.Name,
                Value = p.Value,
                Label = p.Label
            }).ToList().Where(x => clientAssetsNameList.Any(name => name.Equals(x.Name))).ToList();

            var configurationList = new List<ConfigurationClientModel>();
            // Each match is reduced to Name and Value; Id and Label are not passed on to clients.
            configurations.ForEach(x =>
            {
                configurationList.Add(new ConfigurationClientModel
                {
                    Name = x.Name,
                    Value = x.Value
                });
            });
            result.Data = configurationList;
            result.Message = "Ayarların tümü başarıyla alındı.";
            result.Success = true;
        }
        catch (Exception ex)
        {
            _logManager.Fatal("Ayarların tümü alınırken bir hata oluştu!", ex, "");
            result.Message = ex.Message;
        }
        return result;
    }

    public Result<NameValueModel> Get(string name)
    {
        var result = new Result<NameValueModel>();
        try
        {
            var model = new NameValueModel();
            // Matching is by exact Name and ignores IsDeleted. Any exception from the lookup is
            // caught below, logged as Fatal, and its message returned.
            var configuration = _configurationRepository.Single(p => p.Name.Equals(name));
            model.Id = configuration.Id;
            model.Name = configuration.Name;
            model.Value = configuration.Value;
            result.Data = model;
            result.Message = "Konfigürasyon başarıyla alındı.";
            result.Success = true;
        }
        catch (Exception ex)
        {
            result.Message = ex.Message;
            _logManager.Fatal("Konfigürasyon alınamadı!!!", ex, "");
        }
        return result;
    }

    public Result Set(NameValueModel model)
    {
        var result = new Result<ConfigurationListModel>();
        try
        {
            // The entry is found by model.Id, not by name, and only its Value is overwritten
            // before the commit.
            var configuration = _configurationRepository.Single(p => p.Id.Equals(model.Id));
            configuration.Value = model.Value;
            _configurationRepository.Update(configuration);
            _unitOfWork.Commit();
            result.Message = "Konfigürasyon başarıyla kaydedildi!";
            result.Success = true;
        }
        catch (Exception ex)
        {
            result.Message = ex.Message;
            _logManager.Error("Konfigürasyon ayarlanamadı!", ex, "");
        }
        return result;
    }

    public Result<ConfigurationListModel> Get(int id)
    {
        var result = new Result<ConfigurationListModel>();
        try
        {
            var model = new ConfigurationListModel();
            // This overload skips soft-deleted entries and returns a localized ErrorAuthThis
            // message when no live entry has this Id.
            var configuration = _configurationRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id).FirstOrDefault();
            if (configuration != null)
            {
                model.Id = configuration.Id;
                model.Name = configuration.Name;
                model.Value = configuration.Value;
                model.IsActive = configuration.IsActive;
                result.Data = model;
                result.Success = true;
            }
            else
            {
                result.Success = false;
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"), CultureHelper.GetCurrentCultureResourceValueByName("Configuration"));
            }
        }
        catch (Exception ex)
        {
            result.Success = false;
            result.Message = ex.Message;
            _logManager.Error("Konfigurasyon bulunurken bir hata alındı.", ex, "");
        }
        return result;
    }
    public Result<ConfigurationListModel> Update(ConfigurationListModel model)
    {
        var result = new Result<ConfigurationListModel>();
        try
        {
            // Value and IsActive are taken from the model; Name and Label in the model are
            // ignored, so this method cannot rename an entry.
            var configuration = _configurationRepository.Single(p => p.Id.Equals(model.Id));
            configuration.Value = model.Value;
            configuration.IsActive = model.IsActive;
            _configurationRepository.Update(configuration);
            _unitOfWork.Commit();
            result.Message = "Konfigürasyon başarıyla kaydedildi!";
            result.Success = true;
        }
        catch (Exception ex)
        {
            result.Message = ex.Message;
            _logManager.Error("Konfigürasyon ayarlanamadı!", ex, "");
        }
        return result;
    }
}
