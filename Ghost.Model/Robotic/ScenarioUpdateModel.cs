/*
 * Edit form for a scenario: it extends the create model with id, charging, price, active flag,
 * cost estimates, tags, version, mail recipients, an Rpa field and external data.
 */
using Ghost.Core.Enums;
using Ghost.Model.Common.Tag;
using Ghost.Model.Robotic.Scenario;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Ghost.Model.Robotic
{
    public class ScenarioUpdateModel : ScenarioCreateModel
    {
        public int Id { get; set; }
        [DisplayName("Senaryo Masraf Tipi")]
        public ScenarioChargeType ChargeType { get; set; }
        [DisplayName("Senaryo Ücreti")]
        public double Price { get; set; }
        [DisplayName("Aktif mi?")]
        public bool IsActive { get; set; }
        /// <summary>
        /// A double here, whereas ScenarioListModel holds this count as an int.
        /// </summary>
        [DisplayName("Tahmini günlük işlem adedi")]
        public double ExpectedDailyProcessCount { get; set; }
        /// <summary>
        /// Range rejects negative seconds: -1 fails, 0 passes.
        /// </summary>
        [DisplayName("Bir işlem için geçen süre (sn)")]
        [Range(0, int.MaxValue, ErrorMessage = "Geçersiz değer")]
        public int ExpectedProcessTime { get; set; }
        [DisplayName("1 dakika maliyeti (₺)")]
        public decimal ExpectedProcessCost { get; set; }
        public List<TagListModel> TagListModel { get; set; }
        public List<int> TagIds { get; set; }
        /// <summary>
        /// Nullable, so an edit can carry no version.
        /// </summary>
        public int? Version { get; set; }
        /// <summary>
        /// The recipient fields are plain strings with no format check.
        /// </summary>
        public string VersionMailSendTo { get; set; }
        public string InfoMailSendTo { get; set; }
        public string ErrorMailSendTo { get; set; }
        /// <summary>
        /// IsNewRpaPeriod is typed as a string.
        /// </summary>
        [DisplayName("Rpa Süreç")]
        public string IsNewRpaPeriod { get; set; }
        /// <summary>
        /// A list of external data items plus a separate single item.
        /// </summary>
        public List<ScenarioExternalDataModel> ScenarioExternalDatas { get; set; }
        public ScenarioExternalDataModel ScenarioExternalData { get; set; }
}
}
