/*
 * Converts a player's saved state (a PlayerModel with its nested GameData, score tables, social
 * flags and several enum-keyed dictionaries) to and from the protocol buffers wire format, as a
 * protobuf-net TypeModel. protobuf-net asks GetKeyImpl for a type's position in knownTypes, then
 * passes that integer to Serialize or Deserialize, which switch on it to reach a typed Write or
 * Read overload. Each message writer emits only non-default scalars and non-null references. Each
 * message reader fills the object it is given field by field, so absent fields keep whatever the
 * target already holds. Dictionaries travel as repeated key/value sub-messages, and enums use
 * fixed wire numbers in both directions, so any other enum value throws. The only shared state is
 * the read-only knownTypes array, whose order must match the case numbers in Serialize and
 * Deserialize.
 */
namespace GameSerializer {
/// <summary>
/// protobuf-net calls into this model through its three overrides; the work for each type is done
/// by the static Write and Read overloads, which the overrides and the nested writers reach by
/// overload resolution on the static type.
/// </summary>
public sealed class GameModelSerializer : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Holds no instance fields, so every instance behaves identically.
    /// </summary>
    public GameModelSerializer() {}
    /// <summary>
    /// Position in this array is the integer key protobuf-net uses for a type: GetKeyImpl returns
    /// it and both dispatch switches are numbered by it, so GameData is 0, PlayerModel is 2 and
    /// TutorialType is 13. Reordering or inserting entries without renumbering both switches sends
    /// values to the wrong overload and fails at the cast.
    /// </summary>
    private static readonly System.Type[] knownTypes = new System.Type[] {
        typeof(GameModel.GameData),
        typeof(GameModel.GameTypeData),
        typeof(GameModel.PlayerModel),
        typeof(GameModel.ScoreData),
        typeof(GameModel.ScoreRow),
        typeof(GameModel.SocialData),
        typeof(GameModel.GameType),
        typeof(System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>),
        typeof(System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>),
        typeof(GameModel.PowerUpType),
        typeof(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int>),
        typeof(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool>),
        typeof(GameModel.SkillType),
        typeof(GameModel.TutorialType)
    };
    /// <summary>
    /// Writes one GameData in ascending field-number order, each scalar only when it differs from
    /// its type's default; it is reached as a nested sub-message of PlayerModel (field 10000) or
    /// through Serialize with key 0.
    /// </summary>
    private static void Write(GameModel.GameData obj, ProtoBuf.ProtoWriter writer) {
        // Only the exact type is accepted, so an instance of a subclass of GameData is rejected
        // here rather than written as its base type.
        if (obj.GetType() != typeof(GameModel.GameData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GameModel.GameData), obj.GetType());
        int intValue;
        float floatValue;
        intValue = obj.GameVersionCode;
        // Zero is left out, so a reader that receives no field 100 keeps the target's existing
        // GameVersionCode instead of setting it to 0.
        if (intValue != 0) {
            // The header packs field number and wire type as (100 << 3) | 0 = 800, which goes out
            // as the varint bytes 0xA0 0x06 ahead of the value.
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.GameId;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(200, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        GameModel.GameType gameType = obj.GameType;
        // Only a non-default game type is written. The switch knows only Endless, sent as 100, so
        // any other non-default value throws in ThrowEnumException instead of being written as its
        // raw integer.
        if (gameType != default(GameModel.GameType)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(300, ProtoBuf.WireType.Variant, writer);
            switch (gameType) {
                case GameModel.GameType.Endless: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
                default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, gameType); break;
            }
        }
        floatValue = obj.Energy;
        // Comparing with 0f also treats -0f as zero, so negative zero is not written, while NaN
        // compares unequal and is written.
        if (floatValue != 0f) {
            // Fixed32 stores the IEEE 754 single in four little-endian bytes whatever its
            // magnitude; for example 1.5f becomes 00 00 C0 3F.
            ProtoBuf.ProtoWriter.WriteFieldHeader(400, ProtoBuf.WireType.Fixed32, writer);
            ProtoBuf.ProtoWriter.WriteSingle(floatValue, writer);
        }
        floatValue = obj.Distance;
        if (floatValue != 0f) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(500, ProtoBuf.WireType.Fixed32, writer);
            ProtoBuf.ProtoWriter.WriteSingle(floatValue, writer);
        }
        floatValue = obj.PureDistance;
        if (floatValue != 0f) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(510, ProtoBuf.WireType.Fixed32, writer);
            ProtoBuf.ProtoWriter.WriteSingle(floatValue, writer);
        }
        // Integers are varints, so the size depends on the value: 100 coins takes one byte, 300
        // takes two.
        intValue = obj.CollectedCoins;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(520, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.RespawnCount;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(600, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        bool boolValue = obj.PersonalBestScoreReached;
        // Booleans are written only when true, so false and absent look the same to the reader,
        // which then leaves the property as it finds it.
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(700, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        floatValue = obj.PersonalBestScore;
        if (floatValue != 0f) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(710, ProtoBuf.WireType.Fixed32, writer);
            ProtoBuf.ProtoWriter.WriteSingle(floatValue, writer);
        }
    }
    /// <summary>
    /// Fills obj from the fields of the current message, or a new GameData when obj is null, and
    /// returns it; PlayerModel's reader passes its existing Game so stored values merge into that
    /// object.
    /// </summary>
    private static GameModel.GameData Read(GameModel.GameData obj, ProtoBuf.ProtoReader reader) {
        int field;
        // ReadFieldHeader returns 0 at the end of the message or sub-item, which ends the loop;
        // when a field number occurs twice, the later value overwrites the earlier.
        while ((field = reader.ReadFieldHeader()) > 0) {
            // The object is created only once a field actually arrives, and NoteObject registers
            // the new instance with the reader before any of its properties is assigned.
            if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.GameData(), reader);
            switch (field) {
                case 100:
                    obj.GameVersionCode = reader.ReadInt32();
                    break;
                case 200:
                    obj.GameId = reader.ReadInt32();
                    break;
                case 300: {
                    GameModel.GameType gameType = default(GameModel.GameType);
                    // The raw varint is translated through the same table the writer uses: 100 is
                    // Endless and every other number throws, so a stream carrying an unknown game
                    // type cannot be loaded.
                    int raw = reader.ReadInt32();
                    switch (raw) {
                        case 100: gameType = GameModel.GameType.Endless; break;
                        default: reader.ThrowEnumException(typeof(GameModel.GameType), raw); break;
                    }
                    // The property is set only after the mapping succeeded, so an invalid number
                    // throws before GameType is touched.
                    obj.GameType = gameType;
                    break;
                }
                case 400:
                    obj.Energy = reader.ReadSingle();
                    break;
                case 500:
                    obj.Distance = reader.ReadSingle();
                    break;
                case 510:
                    obj.PureDistance = reader.ReadSingle();
                    break;
                case 520:
                    obj.CollectedCoins = reader.ReadInt32();
                    break;
                case 600:
                    obj.RespawnCount = reader.ReadInt32();
                    break;
                case 700:
                    obj.PersonalBestScoreReached = reader.ReadBoolean();
                    break;
                case 710:
                    obj.PersonalBestScore = reader.ReadSingle();
                    break;
                // Unknown field numbers are skipped according to their wire type, so a stream with
                // extra fields still loads and those fields are dropped.
                default:
                    reader.SkipField();
                    break;
            }
        }
        // Covers a message with no fields at all, where the loop never ran; together with the lazy
        // creation above, the method never returns null.
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.GameData(), reader);
        return obj;
    }
    /// <summary>
    /// Writes one GameTypeData: the version, skill and tutorial dictionaries as repeated entries,
    /// three day counters and Money, each scalar only when non-default.
    /// </summary>
    private static void Write(GameModel.GameTypeData obj, ProtoBuf.ProtoWriter writer) {
        if (obj.GetType() != typeof(GameModel.GameTypeData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GameModel.GameTypeData), obj.GetType());
        int intValue;
        ProtoBuf.SubItemToken token;
        intValue = obj.VersionCode;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        System.Collections.Generic.Dictionary<GameModel.SkillType, int> skills = obj.Skills;
        // A null dictionary and an empty one both produce no bytes, so the reader cannot tell them
        // apart and leaves Skills untouched in both cases.
        if (skills != null) {
            foreach (System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> entry in skills) {
                // Each pair becomes its own length-delimited field 200, so a dictionary of three
                // skills emits this header three times, in the dictionary's enumeration order.
                ProtoBuf.ProtoWriter.WriteFieldHeader(200, ProtoBuf.WireType.String, writer);
                // The instance argument is null because a KeyValuePair is a value type; the
                // class-typed sub-items in PlayerModel pass the object itself.
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                // Overload resolution picks the KeyValuePair<SkillType, int> writer, which puts
                // the key in field 1 and the value in field 2 inside this sub-item.
                Write(entry, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        intValue = obj.Day;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(300, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.SelectableDay;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(310, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.CurrentDay;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(320, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        double money = obj.Money;
        if (money != 0d) {
            // Money is a double and uses Fixed64, always eight bytes; field 401 must stay paired
            // with case 401 in the reader.
            ProtoBuf.ProtoWriter.WriteFieldHeader(401, ProtoBuf.WireType.Fixed64, writer);
            ProtoBuf.ProtoWriter.WriteDouble(money, writer);
        }
        System.Collections.Generic.Dictionary<GameModel.TutorialType, bool> tutorials = obj.CompletedTutorials;
        if (tutorials != null) {
            foreach (System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> entry in tutorials) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(500, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(entry, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
    }
    /// <summary>
    /// Reads a GameTypeData into obj or a new instance, merging repeated entries into the
    /// dictionaries the object already has instead of replacing them.
    /// </summary>
    private static GameModel.GameTypeData Read(GameModel.GameTypeData obj, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.GameTypeData(), reader);
            switch (field) {
                case 100:
                    obj.VersionCode = reader.ReadInt32();
                    break;
                case 200: {
                    // Entries are added to the dictionary the object already holds, so reading
                    // into a populated instance extends it rather than replacing it.
                    System.Collections.Generic.Dictionary<GameModel.SkillType, int> existing = obj.Skills;
                    // If field 200 reappears after other fields, this case runs again and finds
                    // the dictionary created on the first pass, so split runs of entries still
                    // land in one dictionary.
                    System.Collections.Generic.Dictionary<GameModel.SkillType, int> skills = existing ?? new System.Collections.Generic.Dictionary<GameModel.SkillType, int>();
                    // The current field number is saved so TryReadFieldHeader keeps consuming
                    // entries only while the next header repeats it; a contiguous run of 200s is
                    // read in one pass.
                    int fieldNumber = reader.FieldNumber;
                    // A do-while is used because the outer loop has already consumed the first
                    // entry's header, so the body must read at least that one entry.
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> entry = Read(default(System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>), reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        // Dictionary.Add throws ArgumentException on a key already present, so a
                        // stream holding the same skill twice, or one read into an object whose
                        // Skills already has that skill, fails here.
                        skills.Add(entry.Key, entry.Value);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    // The setter runs only when a new dictionary was created here; a pre-existing
                    // one was filled in place and needs no assignment.
                    if (!object.ReferenceEquals(existing, skills)) obj.Skills = skills;
                    break;
                }
                case 300:
                    obj.Day = reader.ReadInt32();
                    break;
                case 310:
                    obj.SelectableDay = reader.ReadInt32();
                    break;
                case 320:
                    obj.CurrentDay = reader.ReadInt32();
                    break;
                case 401:
                    obj.Money = reader.ReadDouble();
                    break;
                // Field 500 follows the same merge pattern for tutorials, keyed by TutorialType
                // with a bool completion flag.
                case 500: {
                    System.Collections.Generic.Dictionary<GameModel.TutorialType, bool> existing = obj.CompletedTutorials;
                    System.Collections.Generic.Dictionary<GameModel.TutorialType, bool> tutorials = existing ?? new System.Collections.Generic.Dictionary<GameModel.TutorialType, bool>();
                    int fieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> entry = Read(default(System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>), reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        tutorials.Add(entry.Key, entry.Value);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!object.ReferenceEquals(existing, tutorials)) obj.CompletedTutorials = tutorials;
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.GameTypeData(), reader);
        return obj;
    }
    /// <summary>
    /// Writes the root PlayerModel: scalars and settings flags, four enum-keyed dictionaries, and
    /// nested GameData, ScoreData and SocialData sub-messages, each omitted when default or null.
    /// </summary>
    private static void Write(GameModel.PlayerModel obj, ProtoBuf.ProtoWriter writer) {
        if (obj.GetType() != typeof(GameModel.PlayerModel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GameModel.PlayerModel), obj.GetType());
        int intValue;
        bool boolValue;
        ProtoBuf.SubItemToken token;
        intValue = obj.VersionCode;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.GameIdCycle;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(200, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        // PlayerModel stores skills under field 300 and tutorials under 400, where GameTypeData
        // uses 200 and 500, so the entry writers are shared but the outer field numbers are not
        // interchangeable between the two classes.
        System.Collections.Generic.Dictionary<GameModel.SkillType, int> skills = obj.Skills;
        if (skills != null) {
            foreach (System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> entry in skills) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(300, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(entry, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        System.Collections.Generic.Dictionary<GameModel.TutorialType, bool> tutorials = obj.CompletedTutorials;
        if (tutorials != null) {
            foreach (System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> entry in tutorials) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(400, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(entry, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        intValue = obj.CurrencyMain;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(500, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.CurrencyMainLifetime;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(505, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.CurrencyGreater;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(510, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        GameModel.PowerUpType selectedPowerUp = obj.SelectedPowerUp;
        // The wire numbers, spaced by 100, are independent of the enum's underlying values, so
        // reordering the enum does not change saved data, but adding a member needs a new case
        // here and in every PowerUpType reader and writer.
        if (selectedPowerUp != default(GameModel.PowerUpType)) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(520, ProtoBuf.WireType.Variant, writer);
            switch (selectedPowerUp) {
                case GameModel.PowerUpType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
                case GameModel.PowerUpType.Immunity: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
                case GameModel.PowerUpType.Magnet: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
                case GameModel.PowerUpType.CurrencyGreater: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
                case GameModel.PowerUpType.Currency: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
                case GameModel.PowerUpType.Energy: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
                case GameModel.PowerUpType.Slow: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
                default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, selectedPowerUp); break;
            }
        }
        // Charges and purchase flags are both keyed by PowerUpType but use separate entry types
        // (int value versus bool value) and separate fields, 522 and 530.
        System.Collections.Generic.Dictionary<GameModel.PowerUpType, int> charges = obj.PowerUpCharges;
        if (charges != null) {
            foreach (System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int> entry in charges) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(522, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(entry, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        System.Collections.Generic.Dictionary<GameModel.PowerUpType, bool> purchased = obj.PurchasedPowerUp;
        if (purchased != null) {
            foreach (System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool> entry in purchased) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(530, ProtoBuf.WireType.String, writer);
                token = ProtoBuf.ProtoWriter.StartSubItem(null, writer);
                Write(entry, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
        // Nested messages are written only when present; a null Game writes nothing, and the
        // reader then keeps the target's existing Game.
        GameModel.GameData game = obj.Game;
        if (game != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10000, ProtoBuf.WireType.String, writer);
            // Here the instance is passed to StartSubItem, unlike the dictionary entries;
            // EndSubItem closes the length-prefixed block opened for it, so the two calls must
            // always pair up.
            token = ProtoBuf.ProtoWriter.StartSubItem(game, writer);
            Write(game, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        // Four score tables share the ScoreData writer and differ only in field number: 10100
        // distance, 10200 pure, 10300 points, 10400 hardcore.
        GameModel.ScoreData score = obj.DistanceScore;
        if (score != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10100, ProtoBuf.WireType.String, writer);
            token = ProtoBuf.ProtoWriter.StartSubItem(score, writer);
            Write(score, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        score = obj.PureScore;
        if (score != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10200, ProtoBuf.WireType.String, writer);
            token = ProtoBuf.ProtoWriter.StartSubItem(score, writer);
            Write(score, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        score = obj.PointsScore;
        if (score != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10300, ProtoBuf.WireType.String, writer);
            token = ProtoBuf.ProtoWriter.StartSubItem(score, writer);
            Write(score, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        score = obj.HardcoreScore;
        if (score != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10400, ProtoBuf.WireType.String, writer);
            token = ProtoBuf.ProtoWriter.StartSubItem(score, writer);
            Write(score, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
        // LifetimeDistance is a double stored in eight fixed bytes under field 11000.
        double lifetimeDistance = obj.LifetimeDistance;
        if (lifetimeDistance != 0d) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(11000, ProtoBuf.WireType.Fixed64, writer);
            ProtoBuf.ProtoWriter.WriteDouble(lifetimeDistance, writer);
        }
        // Settings flags are written only when true, so a reader starting from an object whose
        // MusicOn is already true keeps true when the stream has no field 20000.
        boolValue = obj.MusicOn;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20000, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.SoundOn;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.MultiSampling;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20150, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        // Code1 to Code3 are plain int32 varints; as in the protobuf int32 encoding, a negative
        // value is sign-extended and takes ten bytes, while 1 takes one.
        intValue = obj.Code1;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20200, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.Code2;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20201, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.Code3;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20202, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.InterstitialRotation;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(20300, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        // Social is the highest field, 30000; its tag (30000 << 3) | 2 = 240002 needs a three-byte
        // varint.
        GameModel.SocialData social = obj.Social;
        if (social != null) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(30000, ProtoBuf.WireType.String, writer);
            token = ProtoBuf.ProtoWriter.StartSubItem(social, writer);
            Write(social, writer);
            ProtoBuf.ProtoWriter.EndSubItem(token, writer);
        }
    }
    /// <summary>
    /// Reads a PlayerModel into obj or a new instance; nested messages are read into the object's
    /// current Game, score tables and Social when those exist, so loading merges into a prepared
    /// model.
    /// </summary>
    private static GameModel.PlayerModel Read(GameModel.PlayerModel obj, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.PlayerModel(), reader);
            switch (field) {
                case 100:
                    obj.VersionCode = reader.ReadInt32();
                    break;
                case 200:
                    obj.GameIdCycle = reader.ReadInt32();
                    break;
                case 300: {
                    System.Collections.Generic.Dictionary<GameModel.SkillType, int> existing = obj.Skills;
                    System.Collections.Generic.Dictionary<GameModel.SkillType, int> skills = existing ?? new System.Collections.Generic.Dictionary<GameModel.SkillType, int>();
                    int fieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> entry = Read(default(System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>), reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        skills.Add(entry.Key, entry.Value);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!object.ReferenceEquals(existing, skills)) obj.Skills = skills;
                    break;
                }
                case 400: {
                    System.Collections.Generic.Dictionary<GameModel.TutorialType, bool> existing = obj.CompletedTutorials;
                    System.Collections.Generic.Dictionary<GameModel.TutorialType, bool> tutorials = existing ?? new System.Collections.Generic.Dictionary<GameModel.TutorialType, bool>();
                    int fieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> entry = Read(default(System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>), reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        tutorials.Add(entry.Key, entry.Value);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!object.ReferenceEquals(existing, tutorials)) obj.CompletedTutorials = tutorials;
                    break;
                }
                case 500:
                    obj.CurrencyMain = reader.ReadInt32();
                    break;
                case 505:
                    obj.CurrencyMainLifetime = reader.ReadInt32();
                    break;
                case 510:
                    obj.CurrencyGreater = reader.ReadInt32();
                    break;
                // SelectedPowerUp arrives as a varint from the 0 to 600 table; any number off the
                // table throws through ThrowEnumException, and the exception propagates out of the
                // whole load instead of defaulting this one field.
                case 520: {
                    GameModel.PowerUpType powerUp = default(GameModel.PowerUpType);
                    int raw = reader.ReadInt32();
                    switch (raw) {
                        case 0: powerUp = GameModel.PowerUpType.None; break;
                        case 100: powerUp = GameModel.PowerUpType.Immunity; break;
                        case 200: powerUp = GameModel.PowerUpType.Magnet; break;
                        case 300: powerUp = GameModel.PowerUpType.CurrencyGreater; break;
                        case 400: powerUp = GameModel.PowerUpType.Currency; break;
                        case 500: powerUp = GameModel.PowerUpType.Energy; break;
                        case 600: powerUp = GameModel.PowerUpType.Slow; break;
                        default: reader.ThrowEnumException(typeof(GameModel.PowerUpType), raw); break;
                    }
                    obj.SelectedPowerUp = powerUp;
                    break;
                }
                // Same merge-and-Add pattern as the skills; a PowerUpType key that repeats in the
                // stream throws in Add.
                case 522: {
                    System.Collections.Generic.Dictionary<GameModel.PowerUpType, int> existing = obj.PowerUpCharges;
                    System.Collections.Generic.Dictionary<GameModel.PowerUpType, int> charges = existing ?? new System.Collections.Generic.Dictionary<GameModel.PowerUpType, int>();
                    int fieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int> entry = Read(default(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int>), reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        charges.Add(entry.Key, entry.Value);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!object.ReferenceEquals(existing, charges)) obj.PowerUpCharges = charges;
                    break;
                }
                case 530: {
                    System.Collections.Generic.Dictionary<GameModel.PowerUpType, bool> existing = obj.PurchasedPowerUp;
                    System.Collections.Generic.Dictionary<GameModel.PowerUpType, bool> purchased = existing ?? new System.Collections.Generic.Dictionary<GameModel.PowerUpType, bool>();
                    int fieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool> entry = Read(default(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool>), reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        purchased.Add(entry.Key, entry.Value);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!object.ReferenceEquals(existing, purchased)) obj.PurchasedPowerUp = purchased;
                    break;
                }
                // StartSubItem reads the length prefix and bounds the reader to that many bytes,
                // so the nested GameData reader sees the end of its message as ReadFieldHeader
                // returning 0.
                case 10000: {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    // The current Game is passed so its fields are updated in place; when it is
                    // null the nested reader creates a new one.
                    GameModel.GameData game = Read(obj.Game, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    // Because the GameData reader never returns null, this sets Game whenever
                    // field 10000 appears; when an existing Game was filled in place, the same
                    // reference is set back.
                    if (game != null) obj.Game = game;
                    break;
                }
                // Each score table is read into its own existing ScoreData, whose Rows list is
                // appended to rather than replaced.
                case 10100: {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    GameModel.ScoreData score = Read(obj.DistanceScore, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    if (score != null) obj.DistanceScore = score;
                    break;
                }
                case 10200: {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    GameModel.ScoreData score = Read(obj.PureScore, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    if (score != null) obj.PureScore = score;
                    break;
                }
                case 10300: {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    GameModel.ScoreData score = Read(obj.PointsScore, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    if (score != null) obj.PointsScore = score;
                    break;
                }
                case 10400: {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    GameModel.ScoreData score = Read(obj.HardcoreScore, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    if (score != null) obj.HardcoreScore = score;
                    break;
                }
                case 11000:
                    obj.LifetimeDistance = reader.ReadDouble();
                    break;
                case 20000:
                    obj.MusicOn = reader.ReadBoolean();
                    break;
                case 20100:
                    obj.SoundOn = reader.ReadBoolean();
                    break;
                case 20150:
                    obj.MultiSampling = reader.ReadBoolean();
                    break;
                case 20200:
                    obj.Code1 = reader.ReadInt32();
                    break;
                case 20201:
                    obj.Code2 = reader.ReadInt32();
                    break;
                case 20202:
                    obj.Code3 = reader.ReadInt32();
                    break;
                case 20300:
                    obj.InterstitialRotation = reader.ReadInt32();
                    break;
                // Social merges the same way as Game, through the SocialData reader.
                case 30000: {
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    GameModel.SocialData social = Read(obj.Social, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    if (social != null) obj.Social = social;
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        // Covers an empty PlayerModel message: reading zero bytes this way still yields a new,
        // default-constructed model.
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.PlayerModel(), reader);
        return obj;
    }
    /// <summary>
    /// Writes ScoreData as its rows alone, each row a length-delimited field 100; a null list and
    /// an empty list both produce an empty message.
    /// </summary>
    private static void Write(GameModel.ScoreData obj, ProtoBuf.ProtoWriter writer) {
        if (obj.GetType() != typeof(GameModel.ScoreData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GameModel.ScoreData), obj.GetType());
        System.Collections.Generic.List<GameModel.ScoreRow> rows = obj.Rows;
        if (rows != null) {
            foreach (GameModel.ScoreRow row in rows) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.String, writer);
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(row, writer);
                Write(row, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
        }
    }
    /// <summary>
    /// Reads score rows and appends them to obj.Rows, creating the list when it is null; rows
    /// already in the list stay ahead of the loaded ones.
    /// </summary>
    private static GameModel.ScoreData Read(GameModel.ScoreData obj, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.ScoreData(), reader);
            switch (field) {
                case 100: {
                    System.Collections.Generic.List<GameModel.ScoreRow> existing = obj.Rows;
                    System.Collections.Generic.List<GameModel.ScoreRow> rows = existing ?? new System.Collections.Generic.List<GameModel.ScoreRow>();
                    int fieldNumber = reader.FieldNumber;
                    do {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        // Each entry gets a new ScoreRow because null is passed, so loaded rows
                        // never share an instance.
                        GameModel.ScoreRow row = Read((GameModel.ScoreRow)null, reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        rows.Add(row);
                    } while (reader.TryReadFieldHeader(fieldNumber));
                    if (!object.ReferenceEquals(existing, rows)) obj.Rows = rows;
                    break;
                }
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.ScoreData(), reader);
        return obj;
    }
    /// <summary>
    /// Writes one ScoreRow; unlike the other message writers it writes one field, Date,
    /// unconditionally.
    /// </summary>
    private static void Write(GameModel.ScoreRow obj, ProtoBuf.ProtoWriter writer) {
        if (obj.GetType() != typeof(GameModel.ScoreRow)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GameModel.ScoreRow), obj.GetType());
        int intValue;
        intValue = obj.GameVersionCode;
        if (intValue != 0) {
            // GameVersionCode uses field 1 here while GameData keeps its version in field 100, so
            // the numbering of each class is independent.
            ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.GameId;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        System.DateTime date = obj.Date;
        // There is no default check: even default(DateTime) is written, as a length-delimited
        // sub-message.
        ProtoBuf.ProtoWriter.WriteFieldHeader(200, ProtoBuf.WireType.String, writer);
        // BclHelpers writes protobuf-net's bcl DateTime layout (a scaled offset from the Unix
        // epoch), which BclHelpers.ReadDateTime in the reader decodes.
        ProtoBuf.BclHelpers.WriteDateTime(date, writer);
        float score = obj.Score;
        if (score != 0f) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(300, ProtoBuf.WireType.Fixed32, writer);
            ProtoBuf.ProtoWriter.WriteSingle(score, writer);
        }
    }
    /// <summary>
    /// Reads a ScoreRow into obj or a new instance; the ScoreData reader always passes null, so
    /// each row here is new.
    /// </summary>
    private static GameModel.ScoreRow Read(GameModel.ScoreRow obj, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.ScoreRow(), reader);
            switch (field) {
                case 1:
                    obj.GameVersionCode = reader.ReadInt32();
                    break;
                case 100:
                    obj.GameId = reader.ReadInt32();
                    break;
                case 200:
                    obj.Date = ProtoBuf.BclHelpers.ReadDateTime(reader);
                    break;
                case 300:
                    obj.Score = reader.ReadSingle();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.ScoreRow(), reader);
        return obj;
    }
    /// <summary>
    /// Writes SocialData flags and levels in three field-number ranges (200 to 410, 5000 to 5220,
    /// 10000 to 10300), each omitted when false or zero.
    /// </summary>
    private static void Write(GameModel.SocialData obj, ProtoBuf.ProtoWriter writer) {
        if (obj.GetType() != typeof(GameModel.SocialData)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(GameModel.SocialData), obj.GetType());
        bool boolValue;
        int intValue;
        boolValue = obj.RateApplication;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(200, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.DisabledVote;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(400, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.CastedVote;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(410, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        // Integer levels follow the int rule: 0 is not written, so a reader keeps the target's
        // current level when this field is absent.
        intValue = obj.FacebookLoginRequestedLevel;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5000, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        boolValue = obj.FacebookRequestsBlocked;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5010, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.FacebookAutoLogin;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5020, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        intValue = obj.GooglePlusRequestedLevel;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        boolValue = obj.GooglePlusRequestsBlocked;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5110, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.GooglePlusAutoLoginOnce;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5120, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.GooglePlusAutoLogin;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5130, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        intValue = obj.GameCenterRequestedLevel;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5200, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        boolValue = obj.GameCenterRequestsBlocked;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5210, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.GameCenterAutoLogin;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(5220, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        boolValue = obj.AllPowersUnlocked;
        if (boolValue) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10000, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteBoolean(boolValue, writer);
        }
        intValue = obj.PureDistanceUnlocked;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10100, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.LifetimeDistanceUnlocked;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10200, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
        intValue = obj.LifetimeCoinsUnlocked;
        if (intValue != 0) {
            ProtoBuf.ProtoWriter.WriteFieldHeader(10300, ProtoBuf.WireType.Variant, writer);
            ProtoBuf.ProtoWriter.WriteInt32(intValue, writer);
        }
    }
    /// <summary>
    /// Reads SocialData into obj or a new instance; each case sets one property, and a field
    /// repeated in the stream keeps its last value.
    /// </summary>
    private static GameModel.SocialData Read(GameModel.SocialData obj, ProtoBuf.ProtoReader reader) {
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.SocialData(), reader);
            switch (field) {
                case 200:
                    obj.RateApplication = reader.ReadBoolean();
                    break;
                case 400:
                    obj.DisabledVote = reader.ReadBoolean();
                    break;
                case 410:
                    obj.CastedVote = reader.ReadBoolean();
                    break;
                case 5000:
                    obj.FacebookLoginRequestedLevel = reader.ReadInt32();
                    break;
                case 5010:
                    obj.FacebookRequestsBlocked = reader.ReadBoolean();
                    break;
                case 5020:
                    obj.FacebookAutoLogin = reader.ReadBoolean();
                    break;
                case 5100:
                    obj.GooglePlusRequestedLevel = reader.ReadInt32();
                    break;
                case 5110:
                    obj.GooglePlusRequestsBlocked = reader.ReadBoolean();
                    break;
                case 5120:
                    obj.GooglePlusAutoLoginOnce = reader.ReadBoolean();
                    break;
                case 5130:
                    obj.GooglePlusAutoLogin = reader.ReadBoolean();
                    break;
                case 5200:
                    obj.GameCenterRequestedLevel = reader.ReadInt32();
                    break;
                case 5210:
                    obj.GameCenterRequestsBlocked = reader.ReadBoolean();
                    break;
                case 5220:
                    obj.GameCenterAutoLogin = reader.ReadBoolean();
                    break;
                case 10000:
                    obj.AllPowersUnlocked = reader.ReadBoolean();
                    break;
                case 10100:
                    obj.PureDistanceUnlocked = reader.ReadInt32();
                    break;
                case 10200:
                    obj.LifetimeDistanceUnlocked = reader.ReadInt32();
                    break;
                case 10300:
                    obj.LifetimeCoinsUnlocked = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        if (obj == null) ProtoBuf.ProtoReader.NoteObject(obj = new GameModel.SocialData(), reader);
        return obj;
    }
    /// <summary>
    /// Writes a bare GameType as field 1 holding 100 for Endless; this form is used when Serialize
    /// gets key 6, whereas GameData embeds the value inline under field 300.
    /// </summary>
    private static void Write(GameModel.GameType obj, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (obj) {
            case GameModel.GameType.Endless: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj); break;
        }
    }
    /// <summary>
    /// Reads a bare GameType straight from the reader with ReadInt32, without a field-header loop;
    /// the obj argument is not used, and the result is Endless or an exception.
    /// </summary>
    private static GameModel.GameType Read(GameModel.GameType obj, ProtoBuf.ProtoReader reader) {
        GameModel.GameType value = default(GameModel.GameType);
        int raw = reader.ReadInt32();
        switch (raw) {
            case 100: value = GameModel.GameType.Endless; break;
            default: reader.ThrowEnumException(typeof(GameModel.GameType), raw); break;
        }
        return value;
    }
    /// <summary>
    /// Writes one dictionary entry body: key as field 1 and value as field 2, both always, even
    /// when the key maps to 0 or the value is 0, so every entry carries both fields.
    /// </summary>
    private static void Write(System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> obj, ProtoBuf.ProtoWriter writer) {
        GameModel.SkillType key = obj.Key;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (key) {
            case GameModel.SkillType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.SkillType.CoinTypeDistance: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.SkillType.MagnetDuration: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.SkillType.ImmunityDuration: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.SkillType.PowerUpSpawn: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.SkillType.PowerPerCoin: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.SkillType.ReducedRespawnCost: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            case GameModel.SkillType.ScoreMultiplier: ProtoBuf.ProtoWriter.WriteInt32(700, writer); break;
            case GameModel.SkillType.SlowPercent: ProtoBuf.ProtoWriter.WriteInt32(800, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, key); break;
        }
        int value = obj.Value;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteInt32(value, writer);
    }
    /// <summary>
    /// Rebuilds a skill entry starting from obj's key and value, so a field absent from the stream
    /// keeps the value passed in; the dictionary readers pass default, so an absent key becomes
    /// default(SkillType).
    /// </summary>
    private static System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> Read(System.Collections.Generic.KeyValuePair<GameModel.SkillType, int> obj, ProtoBuf.ProtoReader reader) {
        GameModel.SkillType key = obj.Key;
        int value = obj.Value;
        int field;
        // Fields may come in any order; a repeated field overwrites the earlier one, and unknown
        // fields inside the entry are skipped.
        while ((field = reader.ReadFieldHeader()) > 0) {
            switch (field) {
                case 1: {
                    GameModel.SkillType skill = default(GameModel.SkillType);
                    int raw = reader.ReadInt32();
                    switch (raw) {
                        case 0: skill = GameModel.SkillType.None; break;
                        case 100: skill = GameModel.SkillType.CoinTypeDistance; break;
                        case 200: skill = GameModel.SkillType.MagnetDuration; break;
                        case 300: skill = GameModel.SkillType.ImmunityDuration; break;
                        case 400: skill = GameModel.SkillType.PowerUpSpawn; break;
                        case 500: skill = GameModel.SkillType.PowerPerCoin; break;
                        case 600: skill = GameModel.SkillType.ReducedRespawnCost; break;
                        case 700: skill = GameModel.SkillType.ScoreMultiplier; break;
                        case 800: skill = GameModel.SkillType.SlowPercent; break;
                        default: reader.ThrowEnumException(typeof(GameModel.SkillType), raw); break;
                    }
                    key = skill;
                    break;
                }
                case 2:
                    value = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        // KeyValuePair is immutable, so the result is a new pair built from the two locals.
        return new System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>(key, value);
    }
    /// <summary>
    /// Tutorial entries use the same two-field layout with a bool value; None maps to 0 and
    /// RoadTurn to RoadDoubleTap map to 100 to 600.
    /// </summary>
    private static void Write(System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> obj, ProtoBuf.ProtoWriter writer) {
        GameModel.TutorialType key = obj.Key;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (key) {
            case GameModel.TutorialType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.TutorialType.RoadTurn: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.TutorialType.RoadSlide: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.TutorialType.RoadJump: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.TutorialType.RoadTilt: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.TutorialType.RoadTap: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.TutorialType.RoadDoubleTap: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, key); break;
        }
        bool value = obj.Value;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
        // The completion flag is always written, even when false, unlike the bools at message
        // level.
        ProtoBuf.ProtoWriter.WriteBoolean(value, writer);
    }
    /// <summary>
    /// Mirrors the skill entry reader for TutorialType keys and bool values; when field 2 is absent
    /// and the caller passes default, the value stays false.
    /// </summary>
    private static System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> Read(System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool> obj, ProtoBuf.ProtoReader reader) {
        GameModel.TutorialType key = obj.Key;
        bool value = obj.Value;
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            switch (field) {
                case 1: {
                    GameModel.TutorialType tutorial = default(GameModel.TutorialType);
                    int raw = reader.ReadInt32();
                    switch (raw) {
                        case 0: tutorial = GameModel.TutorialType.None; break;
                        case 100: tutorial = GameModel.TutorialType.RoadTurn; break;
                        case 200: tutorial = GameModel.TutorialType.RoadSlide; break;
                        case 300: tutorial = GameModel.TutorialType.RoadJump; break;
                        case 400: tutorial = GameModel.TutorialType.RoadTilt; break;
                        case 500: tutorial = GameModel.TutorialType.RoadTap; break;
                        case 600: tutorial = GameModel.TutorialType.RoadDoubleTap; break;
                        default: reader.ThrowEnumException(typeof(GameModel.TutorialType), raw); break;
                    }
                    key = tutorial;
                    break;
                }
                case 2:
                    value = reader.ReadBoolean();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return new System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>(key, value);
    }
    /// <summary>
    /// Writes a bare PowerUpType with the same 0 to 600 table that SelectedPowerUp and both
    /// power-up entry writers use inline; a change to the table must be repeated in all of them.
    /// </summary>
    private static void Write(GameModel.PowerUpType obj, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (obj) {
            case GameModel.PowerUpType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.PowerUpType.Immunity: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.PowerUpType.Magnet: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.PowerUpType.CurrencyGreater: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.PowerUpType.Currency: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.PowerUpType.Energy: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.PowerUpType.Slow: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj); break;
        }
    }
    /// <summary>
    /// Like the other bare enum readers, reads one int32 with no header loop and does not use obj.
    /// </summary>
    private static GameModel.PowerUpType Read(GameModel.PowerUpType obj, ProtoBuf.ProtoReader reader) {
        GameModel.PowerUpType value = default(GameModel.PowerUpType);
        int raw = reader.ReadInt32();
        switch (raw) {
            case 0: value = GameModel.PowerUpType.None; break;
            case 100: value = GameModel.PowerUpType.Immunity; break;
            case 200: value = GameModel.PowerUpType.Magnet; break;
            case 300: value = GameModel.PowerUpType.CurrencyGreater; break;
            case 400: value = GameModel.PowerUpType.Currency; break;
            case 500: value = GameModel.PowerUpType.Energy; break;
            case 600: value = GameModel.PowerUpType.Slow; break;
            default: reader.ThrowEnumException(typeof(GameModel.PowerUpType), raw); break;
        }
        return value;
    }
    /// <summary>
    /// Power-up charge entry: PowerUpType key in field 1 and int count in field 2, both always
    /// written.
    /// </summary>
    private static void Write(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int> obj, ProtoBuf.ProtoWriter writer) {
        GameModel.PowerUpType key = obj.Key;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (key) {
            case GameModel.PowerUpType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.PowerUpType.Immunity: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.PowerUpType.Magnet: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.PowerUpType.CurrencyGreater: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.PowerUpType.Currency: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.PowerUpType.Energy: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.PowerUpType.Slow: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, key); break;
        }
        int value = obj.Value;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteInt32(value, writer);
    }
    /// <summary>
    /// Returns the charge pair that the PlayerModel reader adds to PowerUpCharges, where a key seen
    /// twice throws.
    /// </summary>
    private static System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int> Read(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int> obj, ProtoBuf.ProtoReader reader) {
        GameModel.PowerUpType key = obj.Key;
        int value = obj.Value;
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            switch (field) {
                case 1: {
                    GameModel.PowerUpType powerUp = default(GameModel.PowerUpType);
                    int raw = reader.ReadInt32();
                    switch (raw) {
                        case 0: powerUp = GameModel.PowerUpType.None; break;
                        case 100: powerUp = GameModel.PowerUpType.Immunity; break;
                        case 200: powerUp = GameModel.PowerUpType.Magnet; break;
                        case 300: powerUp = GameModel.PowerUpType.CurrencyGreater; break;
                        case 400: powerUp = GameModel.PowerUpType.Currency; break;
                        case 500: powerUp = GameModel.PowerUpType.Energy; break;
                        case 600: powerUp = GameModel.PowerUpType.Slow; break;
                        default: reader.ThrowEnumException(typeof(GameModel.PowerUpType), raw); break;
                    }
                    key = powerUp;
                    break;
                }
                case 2:
                    value = reader.ReadInt32();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return new System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int>(key, value);
    }
    /// <summary>
    /// Power-up purchase entry: same key table, with the bool value always written.
    /// </summary>
    private static void Write(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool> obj, ProtoBuf.ProtoWriter writer) {
        GameModel.PowerUpType key = obj.Key;
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (key) {
            case GameModel.PowerUpType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.PowerUpType.Immunity: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.PowerUpType.Magnet: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.PowerUpType.CurrencyGreater: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.PowerUpType.Currency: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.PowerUpType.Energy: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.PowerUpType.Slow: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, key); break;
        }
        bool value = obj.Value;
        ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
        ProtoBuf.ProtoWriter.WriteBoolean(value, writer);
    }
    /// <summary>
    /// Returns a new purchase pair; the bool stays false when field 2 is absent and obj is default.
    /// </summary>
    private static System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool> Read(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool> obj, ProtoBuf.ProtoReader reader) {
        GameModel.PowerUpType key = obj.Key;
        bool value = obj.Value;
        int field;
        while ((field = reader.ReadFieldHeader()) > 0) {
            switch (field) {
                case 1: {
                    GameModel.PowerUpType powerUp = default(GameModel.PowerUpType);
                    int raw = reader.ReadInt32();
                    switch (raw) {
                        case 0: powerUp = GameModel.PowerUpType.None; break;
                        case 100: powerUp = GameModel.PowerUpType.Immunity; break;
                        case 200: powerUp = GameModel.PowerUpType.Magnet; break;
                        case 300: powerUp = GameModel.PowerUpType.CurrencyGreater; break;
                        case 400: powerUp = GameModel.PowerUpType.Currency; break;
                        case 500: powerUp = GameModel.PowerUpType.Energy; break;
                        case 600: powerUp = GameModel.PowerUpType.Slow; break;
                        default: reader.ThrowEnumException(typeof(GameModel.PowerUpType), raw); break;
                    }
                    key = powerUp;
                    break;
                }
                case 2:
                    value = reader.ReadBoolean();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
        }
        return new System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool>(key, value);
    }
    /// <summary>
    /// Bare SkillType writer using the 0 to 800 table shared with the skill entry writer; a value
    /// outside it throws.
    /// </summary>
    private static void Write(GameModel.SkillType obj, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (obj) {
            case GameModel.SkillType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.SkillType.CoinTypeDistance: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.SkillType.MagnetDuration: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.SkillType.ImmunityDuration: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.SkillType.PowerUpSpawn: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.SkillType.PowerPerCoin: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.SkillType.ReducedRespawnCost: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            case GameModel.SkillType.ScoreMultiplier: ProtoBuf.ProtoWriter.WriteInt32(700, writer); break;
            case GameModel.SkillType.SlowPercent: ProtoBuf.ProtoWriter.WriteInt32(800, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj); break;
        }
    }
    /// <summary>
    /// Maps 0 to 800 in steps of 100 back to the nine members; any other number, for example 150,
    /// throws.
    /// </summary>
    private static GameModel.SkillType Read(GameModel.SkillType obj, ProtoBuf.ProtoReader reader) {
        GameModel.SkillType value = default(GameModel.SkillType);
        int raw = reader.ReadInt32();
        switch (raw) {
            case 0: value = GameModel.SkillType.None; break;
            case 100: value = GameModel.SkillType.CoinTypeDistance; break;
            case 200: value = GameModel.SkillType.MagnetDuration; break;
            case 300: value = GameModel.SkillType.ImmunityDuration; break;
            case 400: value = GameModel.SkillType.PowerUpSpawn; break;
            case 500: value = GameModel.SkillType.PowerPerCoin; break;
            case 600: value = GameModel.SkillType.ReducedRespawnCost; break;
            case 700: value = GameModel.SkillType.ScoreMultiplier; break;
            case 800: value = GameModel.SkillType.SlowPercent; break;
            default: reader.ThrowEnumException(typeof(GameModel.SkillType), raw); break;
        }
        return value;
    }
    /// <summary>
    /// Bare TutorialType writer with the 0 to 600 table that matches the tutorial entry writer.
    /// </summary>
    private static void Write(GameModel.TutorialType obj, ProtoBuf.ProtoWriter writer) {
        ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
        switch (obj) {
            case GameModel.TutorialType.None: ProtoBuf.ProtoWriter.WriteInt32(0, writer); break;
            case GameModel.TutorialType.RoadTurn: ProtoBuf.ProtoWriter.WriteInt32(100, writer); break;
            case GameModel.TutorialType.RoadSlide: ProtoBuf.ProtoWriter.WriteInt32(200, writer); break;
            case GameModel.TutorialType.RoadJump: ProtoBuf.ProtoWriter.WriteInt32(300, writer); break;
            case GameModel.TutorialType.RoadTilt: ProtoBuf.ProtoWriter.WriteInt32(400, writer); break;
            case GameModel.TutorialType.RoadTap: ProtoBuf.ProtoWriter.WriteInt32(500, writer); break;
            case GameModel.TutorialType.RoadDoubleTap: ProtoBuf.ProtoWriter.WriteInt32(600, writer); break;
            default: ProtoBuf.ProtoWriter.ThrowEnumException(writer, obj); break;
        }
    }
    /// <summary>
    /// A raw value of 700, or any other number off the table, throws.
    /// </summary>
    private static GameModel.TutorialType Read(GameModel.TutorialType obj, ProtoBuf.ProtoReader reader) {
        GameModel.TutorialType value = default(GameModel.TutorialType);
        int raw = reader.ReadInt32();
        switch (raw) {
            case 0: value = GameModel.TutorialType.None; break;
            case 100: value = GameModel.TutorialType.RoadTurn; break;
            case 200: value = GameModel.TutorialType.RoadSlide; break;
            case 300: value = GameModel.TutorialType.RoadJump; break;
            case 400: value = GameModel.TutorialType.RoadTilt; break;
            case 500: value = GameModel.TutorialType.RoadTap; break;
            case 600: value = GameModel.TutorialType.RoadDoubleTap; break;
            default: reader.ThrowEnumException(typeof(GameModel.TutorialType), raw); break;
        }
        return value;
    }
    /// <summary>
    /// Answers which key a runtime type has; protobuf-net then hands that key back to Serialize or
    /// Deserialize.
    /// </summary>
    protected override int GetKeyImpl(System.Type type) {
        // Arrays implement IList, whose IndexOf compares with Equals and returns -1 when the type
        // is not in the array, for example a subclass of PlayerModel or a KeyValuePair with other
        // type arguments.
        return ((System.Collections.IList)knownTypes).IndexOf(type);
    }
    /// <summary>
    /// Dispatches a boxed value to the writer for its key; the cast fails if the key and the
    /// value's type disagree.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoBuf.ProtoWriter dest) {
        // A key outside 0 to 13 matches no case and writes nothing, without raising an error.
        switch (key) {
            case 0: Write((GameModel.GameData)value, dest); break;
            case 1: Write((GameModel.GameTypeData)value, dest); break;
            case 2: Write((GameModel.PlayerModel)value, dest); break;
            case 3: Write((GameModel.ScoreData)value, dest); break;
            case 4: Write((GameModel.ScoreRow)value, dest); break;
            case 5: Write((GameModel.SocialData)value, dest); break;
            case 6: Write((GameModel.GameType)value, dest); break;
            case 7: Write((System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>)value, dest); break;
            case 8: Write((System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>)value, dest); break;
            case 9: Write((GameModel.PowerUpType)value, dest); break;
            case 10: Write((System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int>)value, dest); break;
            case 11: Write((System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool>)value, dest); break;
            case 12: Write((GameModel.SkillType)value, dest); break;
            case 13: Write((GameModel.TutorialType)value, dest); break;
        }
    }
    /// <summary>
    /// Dispatches by key to a reader, passing the existing value so it can be filled in place, and
    /// returns the result boxed.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoBuf.ProtoReader source) {
        switch (key) {
            // For the class types a null value casts to null, and the reader then creates the
            // instance.
            case 0: return Read((GameModel.GameData)value, source);
            case 1: return Read((GameModel.GameTypeData)value, source);
            case 2: return Read((GameModel.PlayerModel)value, source);
            case 3: return Read((GameModel.ScoreData)value, source);
            case 4: return Read((GameModel.ScoreRow)value, source);
            case 5: return Read((GameModel.SocialData)value, source);
            // Value types cannot be cast from null, so keys 6 to 13 go through the boxed helpers,
            // which substitute the default when value is null.
            case 6: return ReadBoxedGameType(value, source);
            case 7: return ReadBoxedSkillEntry(value, source);
            case 8: return ReadBoxedTutorialEntry(value, source);
            case 9: return ReadBoxedPowerUpType(value, source);
            case 10: return ReadBoxedPowerUpChargeEntry(value, source);
            case 11: return ReadBoxedPowerUpPurchaseEntry(value, source);
            case 12: return ReadBoxedSkillType(value, source);
            case 13: return ReadBoxedTutorialType(value, source);
            // Unknown keys return null rather than throwing.
            default: return null;
        }
    }
    /// <summary>
    /// Unboxes obj when present and otherwise uses default(GameType); the bare reader does not use
    /// its argument, so both paths read the same bytes the same way.
    /// </summary>
    internal static object ReadBoxedGameType(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((GameModel.GameType)obj, reader);
        return Read(default(GameModel.GameType), reader);
    }
    /// <summary>
    /// For entries the argument matters: an existing pair's key and value are the starting point,
    /// and only fields present in the stream replace them.
    /// </summary>
    internal static object ReadBoxedSkillEntry(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>)obj, reader);
        return Read(default(System.Collections.Generic.KeyValuePair<GameModel.SkillType, int>), reader);
    }
    internal static object ReadBoxedTutorialEntry(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>)obj, reader);
        return Read(default(System.Collections.Generic.KeyValuePair<GameModel.TutorialType, bool>), reader);
    }
    /// <summary>
    /// Same pattern for PowerUpType; the enum result is boxed again through the object return type.
    /// </summary>
    internal static object ReadBoxedPowerUpType(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((GameModel.PowerUpType)obj, reader);
        return Read(default(GameModel.PowerUpType), reader);
    }
    internal static object ReadBoxedPowerUpChargeEntry(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int>)obj, reader);
        return Read(default(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, int>), reader);
    }
    internal static object ReadBoxedPowerUpPurchaseEntry(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool>)obj, reader);
        return Read(default(System.Collections.Generic.KeyValuePair<GameModel.PowerUpType, bool>), reader);
    }
    /// <summary>
    /// Same pattern for SkillType, whose bare reader likewise does not use the unboxed value.
    /// </summary>
    internal static object ReadBoxedSkillType(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((GameModel.SkillType)obj, reader);
        return Read(default(GameModel.SkillType), reader);
    }
    internal static object ReadBoxedTutorialType(object obj, ProtoBuf.ProtoReader reader) {
        if (obj != null) return Read((GameModel.TutorialType)obj, reader);
        return Read(default(GameModel.TutorialType), reader);
    }
}
}
