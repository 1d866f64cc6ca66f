/*
 * Loads a GVP voicepack into in-memory lists, can graft new sounds into it from an EVP
 * modification, and writes it back out. The constructor runs the read methods over one Unicode
 * BinaryReader, and each of them seeks to an offset taken from the header. Sound entries share the
 * phrase, category and sound-data objects held in the lists by reference. So when save gives each
 * of those objects a new Offset, every entry that points at it writes the updated value.
 */
using GaltaRa.Common.FlightSimulator.Sounds.ATC.EditVoicepack;
using GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.GVP
{
    public class GVPFile
    {
        /// <summary>
        /// Filled by readHeader. Because this is a field rather than a property, the member
        /// assignments in readHeader change this struct in place.
        /// </summary>
        GVPHeader Header;
        string fileTitle1 = "";
        string fileTitle2 = "";
        /// <summary>
        /// Voice names in file order. The count sets how many of the per-entry slots readSoundData
        /// reads.
        /// </summary>
        List<string> Voices = new List<string>();
        List<GVPToken> Tokens = new List<GVPToken>();
        List<GVPSoundIdentifier> SoundIdentifiers = new List<GVPSoundIdentifier>();
        List<GVPCategory> Categories = new List<GVPCategory>();
        /// <summary>
        /// Highest sound ID seen by readSoundData. AddEVPModification hands out maxSoundID + 1 and
        /// then raises this value, so a new ID is always above every ID seen so far.
        /// </summary>
        internal uint maxSoundID;
        public List<GVPSoundEntry> Sounds = new List<GVPSoundEntry>();
        List<GVPPhrase> Phrases = new List<GVPPhrase>();
        /// <summary>
        /// Holds one object per distinct WAV offset. Sound entries share these objects, so one
        /// Offset update in save reaches every slot that uses the WAV.
        /// </summary>
        List<GVPSoundData> WavData = new List<GVPSoundData>();

        public GVPFile(string location)
        {
            using (FileStream fsGVP = new FileStream(location, FileMode.Open))
            {
                // With Encoding.Unicode, ReadChar takes two bytes (UTF-16 little-endian) per
                // character, and every string table below depends on that.
                using (BinaryReader brGVP = new BinaryReader(fsGVP, Encoding.Unicode))
                {
                    // The header must come first because every later step seeks to one of its
                    // offsets. readSoundData must come last because it resolves against the
                    // identifier, category, phrase and voice lists filled before it.
                    readHeader(brGVP);
                    readTitle(brGVP);
                    readTokens(brGVP);
                    readIdentifiers(brGVP);
                    readVoices(brGVP);
                    readCategories(brGVP);
                    readPhrases(brGVP);
                    readSoundData(brGVP);
                }
            }
        }

        /// <summary>
        /// Reads the 100-byte header as 25 four-byte little-endian fields; the first three go only
        /// into locals and are not checked. Each field's position follows from this order:
        /// sizeTokens is at byte 32 and offsetVoice at 96, the same positions that save patches.
        /// </summary>
        void readHeader(BinaryReader br)
        {
            int identifier = br.ReadInt32();
            int rev = br.ReadInt32();
            int modidrev = br.ReadInt32();
            Header.sizeFileTitle1 = br.ReadUInt32();
            Header.offsetFileTitle1 = br.ReadUInt32();
            Header.sizeFileTitle2 = br.ReadUInt32();
            Header.offsetFileTitle2 = br.ReadUInt32();
            Header.totalTokens = br.ReadUInt32();
            Header.sizeTokens = br.ReadUInt32();
            Header.offsetTokens = br.ReadUInt32();
            Header.totalIdentifiers = br.ReadUInt32();
            Header.relativeoffsetCategories = br.ReadUInt32();
            Header.offsetIdentifiers = br.ReadUInt32();
            Header.totalVoices = br.ReadUInt32();
            Header.totalindexentries = br.ReadUInt32();
            Header.sizeSounds = br.ReadUInt32();
            Header.offsetSounds = br.ReadUInt32();
            Header.totalPhrases = br.ReadUInt32();
            Header.sizePhrases = br.ReadUInt32();
            Header.offsetPhrases = br.ReadUInt32();
            Header.totalWAVs = br.ReadUInt32();
            Header.sizeWAVs = br.ReadUInt32();
            Header.offsetWAVs = br.ReadUInt32();
            Header.sizeVoice = br.ReadUInt32();
            Header.offsetVoice = br.ReadUInt32();
        }

        /// <summary>
        /// Each title is read from its offset until a zero character or the end of its sized
        /// region, whichever comes first.
        /// </summary>
        void readTitle(BinaryReader br)
        {
            uint offsetFileTitle1 = Header.offsetFileTitle1;
            uint endFileTitle1 = Header.sizeFileTitle1 + offsetFileTitle1;
            uint offsetFileTitle2 = Header.offsetFileTitle2;
            uint endFileTitle2 = Header.sizeFileTitle2 + offsetFileTitle2;

            br.BaseStream.Position = offsetFileTitle1;
            while (br.BaseStream.Position < endFileTitle1)
            {
                char token = br.ReadChar();
                if (token == 0) //char(0) line terminator
                {
                    break;
                }
                fileTitle1 = fileTitle1 + token;
            }

            br.BaseStream.Position = offsetFileTitle2;
            while (br.BaseStream.Position < endFileTitle2)
            {
                char token = br.ReadChar();
                if (token == 0) //char(0) line terminator
                {
                    break;
                }
                fileTitle2 = fileTitle2 + token;
            }
        }

        /// <summary>
        /// Splits the voice region into zero-terminated names. Characters after the last terminator
        /// never become a name.
        /// </summary>
        void readVoices(BinaryReader br)
        {
            br.BaseStream.Position = Header.offsetVoice;
            string voice = "";
            while (br.BaseStream.Position < Header.offsetVoice + Header.sizeVoice)
            {
                char token = br.ReadChar();
                if (token == 0) //char(0) line terminator
                {
                    Voices.Add(voice);
                    voice = "";
                }
                else
                {
                    voice = voice + token;
                }
            }
        }

        /// <summary>
        /// A token record is a uint32 ID followed by a zero-terminated name. The outer loop is
        /// bounded by byte size, while the inner read runs until it reaches a terminator.
        /// </summary>
        void readTokens(BinaryReader br)
        {
            br.BaseStream.Position = Header.offsetTokens;
            GVPToken tkn = new GVPToken();
            while (br.BaseStream.Position < Header.offsetTokens + Header.sizeTokens)
            {
                tkn.ID = br.ReadUInt32();
                char token;
                while ((token = br.ReadChar()) != 0)  //char(0) line terminator
                {
                    // Identifier starts out null, and string concatenation treats null as empty,
                    // so the first character needs no special case.
                    tkn.Identifier = tkn.Identifier + token;
                }
                Tokens.Add(tkn);
                tkn = new GVPToken();
            }
        }

        /// <summary>
        /// Uses the same record layout as tokens, but stops after totalIdentifiers records instead
        /// of at a byte size.
        /// </summary>
        void readIdentifiers(BinaryReader br)
        {
            //Reading Sound Identifiers
            GVPSoundIdentifier identifier = new GVPSoundIdentifier();
            br.BaseStream.Position = Header.offsetIdentifiers;

            while (SoundIdentifiers.Count < Header.totalIdentifiers)
            {
                identifier.ID = br.ReadUInt32();
                char token;
                while ((token = br.ReadChar()) != 0) //char(0) line terminator
                {
                    identifier.Identifier = identifier.Identifier + token;
                }
                SoundIdentifiers.Add(identifier);
                identifier = new GVPSoundIdentifier();
            }
        }

        /// <summary>
        /// Category names are zero-terminated strings that start at offsetIdentifiers +
        /// relativeoffsetCategories and run up to offsetSounds. Each category keeps the absolute
        /// offset of its first character, which is the value the sound table stores to refer to it.
        /// </summary>
        void readCategories(BinaryReader br)
        {
            //Reading Categories
            br.BaseStream.Position = Header.offsetIdentifiers + Header.relativeoffsetCategories;
            GVPCategory cat = new GVPCategory() { Offset = Header.offsetIdentifiers + Header.relativeoffsetCategories };
            while (br.BaseStream.Position < Header.offsetSounds)
            {
                char tkn = br.ReadChar();
                if (tkn == 0) //seems to be a terminator
                {
                    Categories.Add(cat);
                    if (br.BaseStream.Position >= Header.offsetSounds)
                    {
                        break;
                    }
                    cat = new GVPCategory() { Offset = (uint)br.BaseStream.Position };
                }
                else
                {
                    cat.Name = cat.Name + tkn;
                }
            }
        }

        /// <summary>
        /// Works like readCategories: each phrase records the absolute offset where it starts, and
        /// the sound table's phrase fields point at those offsets.
        /// </summary>
        void readPhrases(BinaryReader br)
        {
            //Reading Phrasebook
            br.BaseStream.Position = Header.offsetPhrases;
            GVPPhrase phrase = new GVPPhrase() { Offset = Header.offsetPhrases };
            while (br.BaseStream.Position < Header.offsetPhrases + Header.sizePhrases)
            {
                char token = br.ReadChar();
                if (token == 0) //seems to be a terminator
                {
                    Phrases.Add(phrase);
                    if (br.BaseStream.Position >= Header.offsetPhrases + Header.sizePhrases)
                    {
                        break;
                    }
                    phrase = new GVPPhrase() { Offset = (uint)br.BaseStream.Position };
                }
                else
                {
                    phrase.Phrase = phrase.Phrase + token;
                }
            }
        }

        /// <summary>
        /// Builds one GVPSoundEntry per index entry from three tables that start at offsetSounds.
        /// For N entries these are N uint32 master IDs, then N uint32 category offsets, then N
        /// blocks of ten 8-byte pairs, each pair a phrase offset and a WAV offset.
        /// </summary>
        void readSoundData(BinaryReader br)
        {
            uint soundvariationoffset = Header.offsetSounds;
            uint soundcount = Header.totalindexentries;
            for (int h = 0; h < soundcount; h++)
            {
                // Seeks again on every pass because the category, pair and WAV reads below move
                // the stream.
                br.BaseStream.Position = (int)soundvariationoffset + h * 4;
                uint masterID = br.ReadUInt32();
                // The low 4 bits hold the variation and the remaining bits the sound ID. For
                // example, 0x123 gives variation 3 and ID 0x12, which is 18.
                uint variation = masterID & 0x0F;
                uint soundID = masterID >> 4;
                if (soundID > maxSoundID)
                {
                    maxSoundID = soundID;
                }
                // Single throws unless exactly one identifier has this ID, which stops the load.
                GVPSoundIdentifier id = SoundIdentifiers.Where(n => n.ID == soundID).Single();

                //Get category offset for current sound with id
                int soundcategoryoffset = (int)soundvariationoffset + 4 * (int)Header.totalindexentries;
                // With N = 5 and offsetSounds = 1000, the category offsets start at 1020, and
                // entry h = 2 reads its offset at 1028.
                br.BaseStream.Position = soundcategoryoffset + h * 4;
                uint catoffset = br.ReadUInt32();

                // If the offset matches no category, or more than one, the entry falls back to the
                // one category named Miscellaneous. If that name is not unique, the load throws.
                try
                {
                    GVPCategory cat = Categories.Where(n => n.Offset == catoffset).Single();
                    id.Category = cat;
                }
                catch
                {
                    GVPCategory cat = Categories.Where(n => n.Name == "Miscellaneous").Single();
                    id.Category = cat;
                }

                // With N = 5 and offsetSounds = 1000, the pair blocks start at 1040. Entry h = 2,
                // voice i = 3 then reads at 1040 + 160 + 24 = 1224.
                int soundphraseoffset = soundcategoryoffset + 4 * (int)Header.totalindexentries;

                GVPSoundEntry snd = new GVPSoundEntry();
                snd.ID = id;
                snd.Variation = variation;
                // Ten slots indexed by voice, one per stored pair. Slots at or beyond Voices.Count
                // stay null.
                snd.SoundData = new GVPSoundData[10];


                //reading all phrases for current Sound
                for (int i = 0; i < Voices.Count; i++)
                {
                    br.BaseStream.Position = soundphraseoffset + (h * (10 * 8) + i * 8);
                    uint phraseOffset = br.ReadUInt32();
                    GVPPhrase phrase = new GVPPhrase();
                    // Offset 0 means the slot has no phrase. The empty GVPPhrase used instead is
                    // not in Phrases, so it keeps Offset 0 when saved.
                    if (phraseOffset != 0)
                    {
                        phrase = Phrases.Where(n => n.Offset == phraseOffset).Single();
                    }
                    // Reassigned on every voice pass, so the entry keeps the phrase read from the
                    // last voice slot.
                    snd.Phrase = phrase;

                    //read linked Sound ID (WAVE)
                    uint wavOffset = br.ReadUInt32();

                    GVPSoundData wav = new GVPSoundData();

                    // A WAV offset that is already loaded reuses the same object, so a WAV shared
                    // by several slots or entries is read only once.
                    if (WavData.Where(n => n.Offset == wavOffset).Count() == 1)
                    {
                        snd.SoundData[i] = WavData.Where(n => n.Offset == wavOffset).Single();

                    }
                    else
                    {
                        wav.Offset = wavOffset;
                        snd.SoundData[i] = wav;

                        // Offset 0 marks an empty slot. That slot gets a GVPSoundData with no
                        // Data, which is not added to WavData and saves back as 0.
                        if (wavOffset != 0)
                        {
                            br.BaseStream.Position = wavOffset;
                            int rawtest = br.ReadInt32();
                            // Bytes are copied only when the data starts with RIFF. Otherwise the
                            // object is still added to WavData, with Data left null.
                            if (rawtest == 0x46464952) // 'RIFF' File Type
                            {
                                // The RIFF size field does not count the 8-byte chunk header. A
                                // field of 1000 therefore means 1008 bytes are copied from
                                // wavOffset.
                                int soundsize = br.ReadInt32() + 8;
                                // Rejects a size that went below 8 after adding 8, which covers
                                // overflow, and a size that would run past the end of the stream.
                                if (soundsize < 8 || soundsize > br.BaseStream.Length - wavOffset)
                                {
                                    throw new InvalidDataException("Sound data at offset " + wavOffset + " exceeds the file length.");
                                }
                                // Seeks back so that the stored bytes include the RIFF header
                                // itself.
                                br.BaseStream.Position = wavOffset;
                                wav.Data = br.ReadBytes(soundsize);
                            }
                            WavData.Add(wav);
                        }
                    }
                }
                Sounds.Add(snd);
            }
        }

        /// <summary>
        /// Changes only the in-memory titles; nothing reaches disk until save runs.
        /// </summary>
        public void SetTitle(string title)
        {
            fileTitle1 = title;
            fileTitle2 = title;
        }

        /// <summary>
        /// Writes the file in one forward pass, with zero placeholders for each offset and size not
        /// yet known, then seeks back to fill them in. The order is: 100-byte header, title,
        /// voices, tokens, identifiers, categories, the three sound tables, phrases and WAV data.
        /// Saving also changes this object: SoundIdentifiers is sorted, and every category, phrase
        /// and WAV gets a new Offset.
        /// </summary>
        public void save(string location)
        {
            UnicodeEncoding unicode = new UnicodeEncoding();
            // Sorts by identifier text. Sounds keep their own order because they refer to
            // identifiers by ID, not by position.
            SoundIdentifiers.Sort();

            uint offsetTokens = 0;
            uint sizeTokens = 0;
            uint relativeoffsetCategories = 0;
            uint offsetIdentifiers = 0;
            uint offsetSounds = 0;
            uint offsetPhrases = 0;
            uint sizePhrases = 0;
            uint offsetWAVs = 0;
            uint sizeWAVs = 0;
            uint offsetVoices = 0;
            uint sizeVoices = 0;

            // Removes any existing file so that CreateNew can succeed.
            if (File.Exists(location))
            {
                File.Delete(location);
            }

            FileStream fs = new FileStream(location, FileMode.CreateNew);
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                // Both title offsets are written as 100, the byte right after this 25-field
                // header. Each title size is its UTF-16 byte length plus 4 for the zero bytes
                // written after it, so a 3-character title gives 10.
                bw.Write(BitConverter.GetBytes(542135879)); // File Signature
                bw.Write(BitConverter.GetBytes(100));
                bw.Write(BitConverter.GetBytes(2));
                bw.Write(BitConverter.GetBytes(unicode.GetBytes(fileTitle1).Length + 4));
                bw.Write(BitConverter.GetBytes(100));
                bw.Write(BitConverter.GetBytes(unicode.GetBytes(fileTitle2).Length + 4));
                bw.Write(BitConverter.GetBytes(100));

                bw.Write(BitConverter.GetBytes(Tokens.Count));

                bw.Write(BitConverter.GetBytes((uint)0)); // size of tokens -> overwrite later, when data and offsets are fixed
                bw.Write(BitConverter.GetBytes((uint)0)); // offset of tokens -> overwrite later, when data and offsets are fixed


                bw.Write(BitConverter.GetBytes(SoundIdentifiers.Count));
                bw.Write(BitConverter.GetBytes((uint)0)); //relative offset of categories-> overwrite later, when data and offsets are fixed
                bw.Write(BitConverter.GetBytes((uint)0)); //offset of identifiers-> overwrite later, when data and offsets are fixed

                bw.Write(BitConverter.GetBytes(Voices.Count));

                bw.Write(BitConverter.GetBytes(Sounds.Count));

                // A provisional size of 16 bytes per entry; byte 60 is later overwritten with
                // soundlength.
                int tmpsndlen = (this.Sounds.Count * 4) + (this.Sounds.Count * 4) + (this.Sounds.Count * 8);
                bw.Write(BitConverter.GetBytes(tmpsndlen)); // sound data length
                bw.Write(BitConverter.GetBytes((uint)0)); //sounds offset -> overwrite later, when data and offsets are fixed

                bw.Write(BitConverter.GetBytes(Phrases.Count));

                bw.Write(BitConverter.GetBytes((uint)0)); // phrases -> overwrite later, when data and offsets are fixed
                bw.Write(BitConverter.GetBytes((uint)0)); // phrases data offset -> overwrite later, when data and offsets are fixed

                bw.Write(BitConverter.GetBytes(WavData.Count));
                bw.Write(BitConverter.GetBytes((uint)0)); // WAV data length -> overwrite later, when data and offsets are fixed
                bw.Write(BitConverter.GetBytes((uint)0)); // WAV data offset -> overwrite later, when data and offsets are fixed
                bw.Write(BitConverter.GetBytes((uint)0)); // size of voices -> overwrite later, when data and offsets are fixed
                bw.Write(BitConverter.GetBytes((uint)0)); // voices offset -> overwrite later, when data and offsets are fixed

                // Both header title entries point at this text, so reading the file back gives
                // this text for both titles.
                bw.Write(unicode.GetBytes(fileTitle1));
                bw.Write(new byte[2]);
                bw.Write(new byte[2]);
                // Voices come right after the title. The reader finds them through the offset
                // patched at byte 96, so their place in the file is not fixed.
                offsetVoices = (uint)fs.Position;
                foreach (string voice in Voices)
                {
                    bw.Write(unicode.GetBytes(voice));
                    bw.Write(new byte[2]);
                }
                sizeVoices = ((uint)fs.Position) - offsetVoices;

                offsetTokens = (uint)fs.Position;

                foreach (GVPToken token in Tokens)
                {
                    bw.Write(token.ID);
                    bw.Write(unicode.GetBytes(token.Identifier));
                    bw.Write(new byte[2]);
                }

                sizeTokens = (uint)fs.Position - offsetTokens;
                // Identifiers are written in the sorted order set at the start of save.
                offsetIdentifiers = (uint)fs.Position;

                for (uint i = 0; i < SoundIdentifiers.Count; i++)
                {
                    GVPSoundIdentifier identifier = SoundIdentifiers[(int)i];
                    bw.Write(identifier.ID);
                    bw.Write(unicode.GetBytes(identifier.Identifier));
                    bw.Write(new byte[2]);
                }

                // Stored relative to offsetIdentifiers, to match the reader's offsetIdentifiers +
                // relativeoffsetCategories.
                relativeoffsetCategories = ((uint)fs.Position - offsetIdentifiers);

                for (int i = 0; i < Categories.Count; i++)
                {
                    // Each category's new offset must be recorded here, before the category offset
                    // table below writes these values.
                    Categories[i].Offset = (uint)fs.Position;
                    bw.Write(unicode.GetBytes(Categories[i].Name));
                    bw.Write(new byte[2]);
                }

                offsetSounds = ((uint)fs.Position);

                int soundlength = 0;
                foreach (GVPSoundEntry snd in this.Sounds)
                {
                    // The reverse of the reader's split: the ID goes in the upper bits and
                    // Variation in the low 4, so Variation must stay between 0 and 15. ID 18 with
                    // variation 3 gives 0x123.
                    uint soundData = snd.ID.ID << 4;
                    soundData = soundData + snd.Variation;
                    bw.Write(soundData);
                    soundlength = soundlength + 4;
                }


                foreach (GVPSoundEntry snd in this.Sounds)
                {
                    // Writes the offset assigned a few steps earlier, so every entry's category
                    // must be an object in Categories.
                    bw.Write(snd.ID.Category.Offset);
                    soundlength = soundlength + 4; ;
                }

                // Phrase and WAV offsets are known only after those sections are written. This
                // block is filled with zeros for now, 8 bytes per slot, and rewritten from here at
                // the end.
                uint soundphraseoffset = (uint)fs.Position;
                foreach (GVPSoundEntry snd in this.Sounds)
                {
                    foreach (GVPSoundData wav in snd.SoundData)
                    {
                        bw.Write(new byte[4]);
                        bw.Write(new byte[4]);
                    }
                }

                offsetPhrases = (uint)fs.Position;
                for (int i = 0; i < Phrases.Count; i++)
                {
                    // The pair table reads this offset back later, so the phrase is written after
                    // its offset is recorded.
                    Phrases[i].Offset = (uint)fs.Position;
                    bw.Write(unicode.GetBytes(Phrases[i].Phrase));
                    bw.Write(new byte[2]);
                }

                sizePhrases = (uint)fs.Position - offsetPhrases;
                offsetWAVs = (uint)fs.Position;

                for (int o = 0; o < WavData.Count; o++)
                {
                    uint previousPosition = (uint)fs.Position;
                    WavData[o].Offset = previousPosition;
                    bw.Write(WavData[o].Data);
                    // Writes Data.Length % 4 zero bytes after each WAV. A 1003-byte WAV gets 3 of
                    // them, and a 1004-byte WAV gets none.
                    for (int i = 0; i < WavData[o].Data.Length % 4; i++)
                    {
                        bw.Write(new byte[1]);
                    }
                }
                sizeWAVs = (uint)fs.Position - offsetWAVs;

                // Goes through the entries and slots in the same order as the placeholders, so
                // each pair lands in its reserved 8 bytes. A null slot writes WAV offset 0.
                fs.Position = soundphraseoffset;
                foreach (GVPSoundEntry snd in this.Sounds)
                {
                    foreach (GVPSoundData wav in snd.SoundData)
                    {
                        // The phrase offset points at a written phrase only when snd.Phrase is the
                        // same object held in Phrases.
                        bw.Write(snd.Phrase.Offset);
                        bw.Write(wav?.Offset ?? 0);
                    }
                }
                // Each patch position is a field's place in readHeader's order times 4. For
                // example, offsetTokens is the tenth field, at byte 36.
                fs.Position = 32;
                bw.Write(sizeTokens);
                fs.Position = 36;
                bw.Write(offsetTokens);
                fs.Position = 44;
                bw.Write(relativeoffsetCategories);
                fs.Position = 48;
                bw.Write(offsetIdentifiers);
                fs.Position = 60;
                // soundlength counts 8 bytes per entry, covering the master-ID table and the
                // category table.
                bw.Write(soundlength);
                fs.Position = 64;
                bw.Write(offsetSounds);
                fs.Position = 72;
                bw.Write(sizePhrases);
                fs.Position = 76;
                bw.Write(offsetPhrases);
                fs.Position = 84;
                bw.Write(sizeWAVs);
                fs.Position = 88;
                bw.Write(offsetWAVs);
                fs.Position = 92;
                bw.Write(sizeVoices);
                fs.Position = 96;
                bw.Write(offsetVoices);
            }
            fs.Close();
        }

        /// <summary>
        /// Checks an identifier for possible conflicts with a GVP
        /// </summary>
        /// <param name="identifier">The identifier to check</param>
        /// <returns></returns>
        public bool IsIdentifierIsAlreadyInstalled(string identifier)
        {
            // Compares the argument exactly as given and case-sensitively, and returns on the
            // first match.
            foreach (var sndIdentifier in SoundIdentifiers)
            {
                try
                {
                    if (sndIdentifier != null && sndIdentifier.Identifier != null &&
                        sndIdentifier.Identifier == identifier)
                    {
                        return true;
                    }
                }
                catch
                {
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds to a target voicepack GVP an EVPModification for a given voicepack source GVP
        /// </summary>
        /// <param name="sourceGVP">the GVP from wich to get the sounds</param>
        /// <param name="targetGVP">The GVP to wich additional sounds will be written</param>
        /// <param name="modification">The EVPModification definition describing how sounds are taken</param>
        public static void AddEVPModification(GVPFile sourceGVP, GVPFile targetGVP, EVPModification modification)
        {
            // Every string taken from the modification is first turned into ASCII bytes, so
            // non-ASCII characters become '?', and lookups compare that converted form. If the
            // identifier already exists in the target, the target is left unchanged.
            System.Text.ASCIIEncoding ascii = new ASCIIEncoding();
            UnicodeEncoding unicode = new UnicodeEncoding();

            //Check if Sound Identifier already exist in targetGVP
            if (targetGVP.SoundIdentifiers.Where(n => n.Identifier == unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes(modification.Identifier)))).Count() == 0)
            {
                //If not, create new identifier
                GVPSoundIdentifier id = new GVPSoundIdentifier()
                {
                    ID = (targetGVP.maxSoundID + 1),
                    Identifier = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes(modification.Identifier)))
                };
                // Keeps maxSoundID in step, so a later call assigns the next ID.
                targetGVP.maxSoundID = targetGVP.maxSoundID + 1;
                targetGVP.SoundIdentifiers.Add(id);

                //Create new phrase
                GVPPhrase phrase = new GVPPhrase() { Phrase = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes(modification.Phrase))) };
                // Added to Phrases so that save gives it an offset the sound table can point to.
                targetGVP.Phrases.Add(phrase);


                // The category is picked from the identifier's upper-cased prefix. A named
                // category the target lacks is created with only a name and appended; it gets an
                // offset only when save runs.
                GVPCategory cat = new GVPCategory();
                // An identifier such as "airline x" upper-cases to "AIRLINE X", so it matches this
                // prefix.
                if (id.Identifier.ToUpper().StartsWith("AIRLINE "))
                {
                    string uincodeCategory = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes("Airline Callsigns")));
                    try
                    {

                        // Single throws on zero matches or on several, and either case lands in
                        // the catch, which appends a new category.
                        cat = targetGVP.Categories.Where(n => n.Name == uincodeCategory).Single();
                    }
                    catch
                    {
                        cat.Name = uincodeCategory;
                        targetGVP.Categories.Add(cat);
                    }
                }
                else if (id.Identifier.ToUpper().StartsWith("ATC NAME "))
                {
                    string uincodeCategory = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes("ATC Name")));
                    try
                    {

                        cat = targetGVP.Categories.Where(n => n.Name == uincodeCategory).Single();
                    }
                    catch
                    {
                        cat.Name = uincodeCategory;
                        targetGVP.Categories.Add(cat);
                    }
                }
                else if (id.Identifier.ToUpper().StartsWith("AC_MODEL "))
                {
                    string uincodeCategory = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes("Aircraft Models")));
                    try
                    {

                        cat = targetGVP.Categories.Where(n => n.Name == uincodeCategory).Single();
                    }
                    catch
                    {
                        cat.Name = uincodeCategory;
                        targetGVP.Categories.Add(cat);
                    }
                }
                else if (id.Identifier.ToUpper().StartsWith("AIRPORT "))
                {
                    string uincodeCategory = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes("Place Names ICAO")));
                    try
                    {

                        cat = targetGVP.Categories.Where(n => n.Name == uincodeCategory).Single();
                    }
                    catch
                    {
                        cat.Name = uincodeCategory;
                        targetGVP.Categories.Add(cat);
                    }
                }
                else if (id.Identifier.ToUpper().StartsWith("AGENT_NAME "))
                {
                    string uincodeCategory = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes("Place Names Strings")));
                    try
                    {

                        cat = targetGVP.Categories.Where(n => n.Name == uincodeCategory).Single();
                    }
                    catch
                    {
                        cat.Name = uincodeCategory;
                        targetGVP.Categories.Add(cat);
                    }
                }
                else
                {
                    string uincodeCategory = unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes("Miscellaneous")));

                    // This branch has no catch, so the target must already hold exactly one
                    // Miscellaneous category, or Single throws.
                    cat = targetGVP.Categories.Where(n => n.Name == uincodeCategory).Single();
                }
                id.Category = cat;

                GVPSoundEntry sound = new GVPSoundEntry() { ID = id, Phrase = phrase, Variation = (uint)modification.Variation };
                sound.SoundData = new GVPSoundData[10];
                // Builds one WAV for each voice slot the modification defines. The other slots
                // stay null and save as WAV offset 0.
                foreach (EVPVoiceData voice in modification.Voices.Where(n => n != null))
                {

                    int segcounter = voice.SoundSegments.Count;
                    short[][] daten = new short[segcounter][];
                    RIFFFile sndWAV = null;
                    for(int i = 0; i < segcounter; i++)
                    {
                        EVPSound evpSegment = voice.SoundSegments[i];
                        // Each segment comes from the source sound whose identifier and variation
                        // match the segment, taken from the same voice slot. Single requires
                        // exactly one such sound, and File parses a new RIFFFile from the stored
                        // bytes.
                        RIFFFile sndSegment = sourceGVP.Sounds.Where(n => n.ID.Identifier == unicode.GetString(System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, ascii.GetBytes(evpSegment.Identifiert))) && n.Variation == evpSegment.Variation).Single().SoundData[voice.Voice].File;
                        if (i == 0)
                        {
                            // The first segment's RIFFFile is the object that is saved below,
                            // after its samples are replaced.
                            sndWAV = sndSegment;
                        }
                        // Copies samples from Start, inclusive, to End, exclusive. Start 100 and
                        // End 300 give 200 samples.
                        daten[i] = new short[evpSegment.End - evpSegment.Start];
                        int cnt = 0;
                        for(int i2 = evpSegment.Start; i2 < evpSegment.End; i2++)
                        {
                            daten[i][cnt] = sndSegment.data[i2];
                            cnt++;
                        }
                    }
                    // The per-segment arrays are passed to RIFFFile.MergeDataSections, and
                    // SampleLength is set to the length of the result.
                    sndWAV.data = RIFFFile.MergeDataSections(daten);
                    sndWAV.SampleLength = (uint)sndWAV.data.Length;
                    GVPSoundData wav;
                    wav = new GVPSoundData
                    {
                        Data = sndWAV.Save()
                    };
                    // Added to WavData so that save writes its bytes and gives it the offset this
                    // voice's slot then writes.
                    targetGVP.WavData.Add(wav);
                    sound.SoundData[voice.Voice] = wav;
                }
                targetGVP.Sounds.Add(sound);
            }
        }
    }
}
