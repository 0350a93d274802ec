/*
 * Holds the player's data parts, created by LoadData, which passes this Gamer to each part. The
 * constructor subscribes to the settings-loaded event, and OnSettingsLoaded forwards it to
 * statistics and stages. LoadData must therefore run before the event fires. SetScript stores the
 * in-scene GamerScript that other code reads.
 */
using static GameEntities;

public class Gamer 
{ 
	public Gamer()
	{
		// Removing the handler first keeps this instance subscribed only once.
		GlobalSettingsController.OnSettingsLoaded -= OnSettingsLoaded;
		GlobalSettingsController.OnSettingsLoaded += OnSettingsLoaded;
	}

	public GamerScript			GamerScript { get; private set; }

	public GamerParameters		GamerParameters { get; private set; }

	public GamerStages			GamerStages { get; private set; }

	public GamerSettings		GamerSettings { get; private set; }

	public GamerCustomize		GamerCustomize { get; private set; }

	public GamerStatistic		GamerStatistic { get; private set; }
	
	public GamerAchievements	GamerAchievements { get; private set; }

	public GamerMoney			GamerMoney { get; private set; }
	
	public void LoadData()
	{
		GamerParameters = new GamerParameters();
		GamerStages = new GamerStages(this);
		GamerSettings = new GamerSettings(this);
		GamerCustomize = new GamerCustomize(this);
		GamerStatistic = new GamerStatistic(this);
		GamerAchievements = new GamerAchievements(this);
		GamerMoney = new GamerMoney(this);
	}

	public void OnSettingsLoaded()
	{	
		GamerStatistic.OnSettingsLoaded();
		GamerStages.OnSettingsLoaded();
	}

	public void SetScript(GamerScript script)
	{
		GamerScript = script;
	}
}
