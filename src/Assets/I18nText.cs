/*
 * Replaces a UI Text's content with a translation when the component is enabled, using the text
 * typed into the label as the lookup key. The static table holds one key-to-string dictionary per
 * SystemLanguage. Lookups choose the device language's table, or the English table when that
 * language has no entry. A key missing from the chosen table comes back unchanged. The French
 * table is empty, so on a French device every key is returned as it stands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class I18nText : MonoBehaviour {

	/// <summary>
	/// Every table should hold the same keys; a key left out of one language simply shows the raw
	/// key in that language.
	/// </summary>
	static readonly IDictionary<SystemLanguage, IDictionary<string, string>> I18N = new Dictionary<SystemLanguage, IDictionary<string, string>> ()
	{
		{ SystemLanguage.German, new Dictionary<string, string> ()
			{
				{"total_levels", "Levels:"},
				{"current_phase", "Aktuelle Phase:"},
				{"phase_levels", "Phasenlevels:"},
				{"phase_time", "Phasenzeit:"},
				{"level_times", "-= Letzte 10 Levels =-"},
				{"play", "Spielen"},
				{"level_completed", "Level:"},
				{"phase_average_time", "Phasenzeit:"},
				{"level_time", "Levelzeit:"},
				{"level_score", "Levelwertung:"},
				{"phase_complete", "Gratuliere! Du hast die Phase geschafft! Nächste Phase beginnt."},
				{"cancel", "Abbrechen"},
				{"rewarded_video", "Nach einem kurzem Werbevideo wird der aktuelle Level übersprungen."},
				{"difficulty", "Schwierigkeit"},
				{"fragments", "Fragmente"},
				{"field_size", "Spielfeldgröße"},
				{"volume", "Lautstärke"},
				{"average_time", "Mittlere Zeit:"},
				{"shapes", "Blockformen"}
			}
		},
		{ SystemLanguage.French, new Dictionary<string, string> () },
		{ SystemLanguage.English, new Dictionary<string, string> ()
			{
				{"total_levels", "Levels:"},
				{"current_phase", "Current phase:"},
				{"phase_levels", "Phase levels:"},
				{"phase_time", "Phase time:"},
				{"level_times", "-= Last 10 levels =-"},
				{"play", "Play"},
				{"level_completed", "Level:"},
				{"phase_average_time", "Phase time:"},
				{"level_time", "Level time:"},
				{"level_score", "Level score:"},
				{"phase_complete", "Congratulations! Phase completed! The next phase begins."},
				{"cancel", "Cancel"},
				{"rewarded_video", "After the video the current level will be skipped."},
				{"difficulty", "Difficulty"},
				{"fragments", "Fragments"},
				{"field_size", "Field size"},
				{"volume", "Sound volume"},
				{"average_time", "Average time:"},
				{"shapes", "Shapes"},
				{string.Empty, string.Empty}
			}
		},
		{ SystemLanguage.Russian, new Dictionary<string, string> ()
			{
				{"total_levels", "Уровень:"},
				{"current_phase", "Фаза:"},
				{"phase_levels", "Уровни фазы:"},
				{"phase_time", "Время фазы:"},
				{"level_times", "-= Последние 10 уровей =-"},
				{"play", "Играть"},
				{"level_completed", "Уровень:"},
				{"phase_average_time", "Время фазы:"},
				{"level_time", "Время уровня:"},
				{"level_score", "Оценка уровня:"},
				{"phase_complete", "Поздравляю. Фаза закончена. Следующая фаза начинается."},
				{"cancel", "Отменить"},
				{"rewarded_video", "После рекламного ролика уровень будет пропущен."},
				{"difficulty", "Сложность"},
				{"fragments", "Количество фрагментов"},
				{"field_size", "Размер поля"},
				{"volume", "Громкость"},
				{"average_time", "Среднее время:"},
				{"shapes", "Формы"},
				{string.Empty, string.Empty}
			}
		}
	};

	/// <summary>
	/// Read fresh from Application.systemLanguage on each access, so nothing is cached between
	/// lookups.
	/// </summary>
	public static SystemLanguage SystemLanguage {
		get {
			return Application.systemLanguage;
		}
	}

	/// <summary>
	/// Two fallbacks. On a German device "play" gives "Spielen". On a Japanese device the English
	/// table is used, giving "Play". An unknown key "foo" returns "foo".
	/// </summary>
	public static string GetI18nString(string key) {
		IDictionary<string, string> dict = I18N.ContainsKey (SystemLanguage) ? I18N[SystemLanguage] : I18N[SystemLanguage.English];
		return dict.ContainsKey (key) ? dict [key] : key;
	}

	/// <summary>
	/// Runs on every enable, not once. After the first run the label holds the translated string. A
	/// later enable looks that up as a key, which normally misses and leaves the text as it is.
	/// </summary>
	void OnEnable() {
		var text = GetComponent<Text> ().text;
		GetComponent<Text> ().text = GetI18nString (text);
	}
}
