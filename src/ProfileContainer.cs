#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

#endregion

#region [ProfileContainer]

/// <summary>
/// Root of the saved profiles file: global defaults plus every profile, of which the one with
/// IsCurrent set is active.
/// </summary>
[XmlRoot("ProfileContainer")]
public class ProfileContainer
{
    [XmlAttribute("globalMuteSound")] public bool IsMuteSound;


    /// <summary>
    /// These initializers are the values used when the attribute is missing from the file.
    /// </summary>
    [XmlAttribute("globalFullScreen")] public bool IsFullScreen=true;

    [XmlAttribute("globalMusicVolume")] public float MusicVolume = 0.5f;

    [XmlAttribute("globalSoundValue")] public float SoundValue = 0.2f;

    [XmlAttribute("globalSlaiderMusicValue")] public float SlaiderMuzicValue = 0.5f;

    [XmlAttribute("globalSlaiderSoundValue")] public float SlaiderSoundValue = 0.2f;

    [XmlAttribute("globalGameCursor")] public bool IsGameCursor = true;

  
  

    [XmlArray("Profiles"), XmlArrayItem("Profile")]
    
    public List<Profile> Profiles = new List<Profile>();

    /// <summary>
    /// Returns the first profile flagged current, or null if none is.
    /// </summary>
    public Profile GetCurrentProfile()
    {
        foreach (var profile in Profiles)
        {
            if (profile.IsCurrent)
            {
                return profile;
            }
        }
        return null;
    }

    /// <summary>
    /// Сохранить в xml-файл
    /// </summary>
    /// <param name="path">путь к файлу сохранения</param>
    public void Save(string path)
    {
        var serializer = new XmlSerializer(typeof (ProfileContainer));
        // The file is overwritten, not appended.
        using (TextWriter writer = new StreamWriter(path,false,Encoding.UTF8))
        {
            serializer.Serialize(writer, this);
        }
    }

    /// <summary>
    /// Загрузить сериализованный объект
    /// </summary>
    /// <param name="path">путь к файлу сохранения</param>
    /// <returns>экземпляр десериализованного объекта</returns>
    public static ProfileContainer Load(string path)
    {
        var serializer = new XmlSerializer(typeof (ProfileContainer));
        using (TextReader reader = new StreamReader(path, Encoding.UTF8))
        {
            return (ProfileContainer) serializer.Deserialize(reader);
        }
    }

    public static ProfileContainer LoadFromText(string text)
    {
        var serializer = new XmlSerializer(typeof(ProfileContainer));
        
           // Throws on malformed XML instead of returning null.
           return (ProfileContainer)serializer.Deserialize(new StringReader(text));
        
    }

    /// <summary>
    /// Сделать профиль по имении "произвольного" профиля активным
    /// </summary>
    /// <param name="profile">профиль, с именем которого сравниваем</param>
    public void MakeActive(Profile profile)
    {
        if (profile==null)
        {
            return;
        }
        MakeActive(profile.Name);
        
    }

    /// <summary>
    /// Сделать профиль по имении "произвольного" профиля активным
    /// </summary>
    /// <param name="profileName">имя профиля с которым сравниваем</param>
    public void MakeActive(string profileName)
    {
        if (String.IsNullOrEmpty(profileName)) return;
        
        // Clears the flag on every profile first, so at most the name-matched profiles stay
        // current; a name that matches none leaves no current profile.
        foreach (var profile in Profiles)
        {
            profile.IsCurrent = false;
            // Profile.Name must not be null here, or Equals throws.
            if (profile.Name.Equals(profileName))
            {
               profile.IsCurrent = true;

               // Applies audio and screen settings immediately for each match.
               ApplyProfileSettings(profile);
            }
        }
    }

    public Profile GetProfileByName(string profileName)
    {
        if (string.IsNullOrEmpty(profileName)) return null;
        foreach (var profile in Profiles)
        {
            if (profile.Name.Equals(profileName))
            {
                return profile;
            }
        }
        return null;
    }

    /// <summary>
    /// Удаляет профиль по имении "произвольного" профиля 
    /// </summary>
    /// <param name="profileName">имя профиля с которым сравниваем</param>
    public void Remove(string profileName)
    {
        if (string.IsNullOrEmpty(profileName)) return;
        for (int i = 0; i < Profiles.Count; i++)
        {
            var profile = Profiles[i];
            if (profile.Name.Equals(profileName))
            {
                // Only the first profile with that name is removed.
                Profiles.Remove(profile);
                return;
            }
        }
    }

    /// <summary>
    /// Применить настройки для данного профиля
    /// </summary>
    /// <param name="prof">профиль, настройки которого применяются</param>
    private void ApplyProfileSettings(Profile prof)
    {
        AudioManager.GetInstance().ApplySettings(prof);
        Util.SetScreenResolution(prof.IsFullScreen);
    }
}

#endregion
