/*
 * Describes a scheduled trigger: a cron expression, the scenario to run, and the robots or tags to
 * run it on. It also holds excluded days, an optional stop-after duration, and flags for robots
 * that are not ready.
 */
namespace Ghost.Model.Job;

public class TriggerCreateModel
{
    /// <summary>
    /// Both id lists start empty rather than null, so a form with no selection still yields usable
    /// lists.
    /// </summary>
    public TriggerCreateModel()
    {
        RobotIds = [];
        TagIds = [];
    }

    [Required(ErrorMessage = "Tetikleme ismi alanı zorunludur.")]
    [MaxLength(100, ErrorMessage = "Tetikleme ismi alanı maksimum 100 karakter olmalıdır.")]
    [DisplayName("Tetikleme İsmi")]
    public string Name { get; set; }

    [DisplayName("Tetiklenecek Robotlar")]
    public List<int> RobotIds { get; set; }

    [DisplayName("Tetiklenecek Etiketler")]
    public List<int> TagIds { get; set; }

    [DisplayName("Tetiklenecek Robot Adeti")]
    public int RobotCount { get; set; }

    [Required(ErrorMessage = "Senaryo seçimi zorunludur.")]
    [DisplayName("Senaryo")]
    public int ScenarioId { get; set; }

    public string ScenarioName { get; set; }

    /// <summary>
    /// The cron text is required and limited to 50 characters.
    /// </summary>
    [Required(ErrorMessage = "Cron alanı zorunludur.")]
    [MaxLength(50, ErrorMessage = "Cron alanı maksimum 50 karakter olmalıdır.")]
    [DisplayName("Tetikleme Zamanı")]
    public string CronTime { get; set; }

    [DisplayName("Tetiklenmeyecek Tarihler")]
    public string ExcludedDays { get; set; }

    [DisplayName("Hangfire Bilgileri")]
    public string HangfireInformations { get; set; }

    /// <summary>
    /// When this flag is set, the duration is split across three fields for days, hours and
    /// minutes. For example, 1, 2 and 30 describe one day, two hours and thirty minutes.
    /// </summary>
    [DisplayName("Belirlenen Zamana Ulaştığında Dursun")]
    public bool StopAfterMaxInterval { get; set; }

    [DisplayName("Gün")]
    public int StopAfterMaxIntervalDays { get; set; }

    [DisplayName("Saat")]
    public int StopAfterMaxIntervalHours { get; set; }

    [DisplayName("Dakika")]
    public int StopAfterMaxIntervalMinutes { get; set; }

    [DisplayName("Hazır Duruma Geçtiğinde Bir Sonraki Tetiklemeyi Çalıştır")]
    public bool RunNextTriggerIfReady { get; set; }

    [DisplayName("Hazır Durumda Değilse Kuyruğa Al")]
    public bool QueueNextTriggerIfNotReady { get; set; }

    /// <summary>
    /// Nullable, so a trigger can leave this time unset.
    /// </summary>
    public DateTime? TriggerTime { get; set; }

    [DisplayName("Aktif mi?")] public bool IsActive { get; set; }
}
