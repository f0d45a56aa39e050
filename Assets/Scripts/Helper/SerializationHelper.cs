/*
 * Holds the game's single PlayerModel: the static constructor loads it from a save file in the
 * persistent data folder on first use, and SaveGame writes it back over that file. A missing,
 * unopenable or undeserializable save yields a fresh PlayerModel(true), and every path then runs
 * UpdateAfterDeserialization.
 */
using System;
using System.IO;
using GameModel;
using GameSerializer;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public static class SerializationHelper
    {
        private static readonly GameModelSerializer Serializer;
        private static readonly string SavePath;

        public static PlayerModel PlayerModel { get; private set; }

        static SerializationHelper()
        {
            Serializer = new GameModelSerializer();

            SavePath = Application.persistentDataPath + "/thief.data";

			if (File.Exists(SavePath))
			{
                try
                {
                    using (var stream = File.OpenRead(SavePath))
                    {
                        PlayerModel = DeserializeSafe<PlayerModel>(stream) ?? new PlayerModel(true);
                    }
                }
                catch (Exception ex)
                {
                    // A save that can't be opened, e.g. locked or access denied, is unreadable too.
                    Debug.LogError("Can't open: " + ex);
                    PlayerModel = new PlayerModel(true);
                }
			}
			else
			{
				PlayerModel = new PlayerModel(true);
			}

            PlayerModel.UpdateAfterDeserialization();
        }

		private static T DeserializeSafe<T>(Stream stream)
			where T : class
		{
            try
			{
                return (T)Serializer.Deserialize(stream, null, typeof(T));
			}
			catch (Exception ex)
			{
				Debug.LogError("Can't deserialize: " + ex);
			}

			// Deserialize failures are logged and turned into null, which the loader replaces with
			// a new model.
			return null;
		}

        public static T Clone<T>(T obj)
        {
            // Deep-copies by way of the same serializer used for saving.
            return (T)Serializer.DeepClone(obj);
        }

        public static void SaveGame()
        {
			// File.Create replaces any earlier save; errors here are not caught and reach the
			// caller.
			using (var stream = File.Create(SavePath))
			{
				Serializer.Serialize(stream, PlayerModel);
			}
        }
    }
}
