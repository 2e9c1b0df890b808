/*
 * Runs the one-time startup load on a temporary object. It registers fonts per language, sets the
 * localization language, loads all tables, registers and loads every UI prefab, and then wires the
 * log callback. The static init flag makes later instances skip this work, and the object destroys
 * itself either way when the coroutine ends. Create spawns it.
 */
using System.Collections;
using UnityEngine;

/// <summary> Loading Scene . </summary>
public class SALoading : MonoBehaviour
{
    /// <summary> Is Inited GUIManagers . </summary>
    public static bool	init = false;

    /// <summary> Awake 처리 . </summary>
    void Awake()
    {
		// Keeps the object alive across scene loads so the loading coroutine is not cut off
		// midway.
		DontDestroyOnLoad( this );
    }

    /// <summary> Start 처리 . </summary>
    IEnumerator Start()
    {
        yield return StartCoroutine(OnLoading());
    }

    /// <summary> GUIManagers . </summary>
    IEnumerator OnLoading()
    {
        //< parse 관련 한번만 호출해야 한다.      
		
        if (init == false)
        {
			GUIManager.SetLocalizationPath("CSV");
			GSingletonMono<GUIManager>.Inst.AddFont("Korean", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("English", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("Japanese", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("Chinese1", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("Chinese2", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("German", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("French", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("Spanish", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("Indonesia", "UI/Font/JejuGothicOTF");
			GSingletonMono<GUIManager>.Inst.AddFont("Thai", "UI/Font/JejuGothicOTF");

			string strLanguage = "English";
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Korean:
					strLanguage = "Korean";
					break;

				case SystemLanguage.Japanese:
					strLanguage = "Japanese";
					break;

				case SystemLanguage.ChineseSimplified:
					strLanguage = "Chinese1";
					break;
				
				case SystemLanguage.ChineseTraditional:
					strLanguage = "Chinese2";
					break;

				case SystemLanguage.German:
					strLanguage = "German";
					break;

				case SystemLanguage.French:
					strLanguage = "French";
					break;

				case SystemLanguage.Spanish:
					strLanguage = "Spanish";
					break;

				case SystemLanguage.Indonesian:
					strLanguage = "Indoneisa";
					break;

				case SystemLanguage.Thai:
					strLanguage = "Thai";
					break;

				default:
					strLanguage = "English";
					break;
			}
			strLanguage = "Korean";
			// A language saved under the "Language" preference wins; strLanguage applies only when
			// none is saved.
			Localization.language = PlayerPrefs.GetString("Language", strLanguage);
	
            //< TABLE LOAD START ==============
            while (GSingleton<SACSVManager>.Inst.csv.Load())
            {
                // Each true from Load means work remains, so table parsing is spread over frames
                // until Load returns false.
                yield return null;
            }
            //< TABLE LOAD END ================

            //< UI LOAD START ==============
            string strPath = "UI/Prefabs";
			// Every asset under Resources/UI/Prefabs is loaded only to read its name, and
			// GUIManager gets the path and name for its own LoadObject loop below.
			Object[] objUI = Resources.LoadAll(strPath);
			for(int nIndex = 0; nIndex < objUI.Length; ++nIndex)
			{
				GSingletonMono<GUIManager>.Inst.AddObject( strPath, objUI[nIndex].name );
			}
            yield return null;

			while( GSingletonMono<GUIManager>.Inst.LoadObject() )
			{
				yield return null;
			}
			//< UI LOAD END ===============

			GSingletonMono<GUnityLogCallback>.Inst.callbackLog = new System.Action<string>(GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().OnErrorCB);
			GGC.gc();
			// Set only after every step finishes, so if the object is destroyed mid-load the flag
			// stays false and a later instance starts over.
			init = true;
        }
        Destroy(gameObject);
    }

    public static SALoading Create()
    {
        GameObject go = new GameObject("SALoading");
        return go.AddComponent<SALoading>();
    }
}
