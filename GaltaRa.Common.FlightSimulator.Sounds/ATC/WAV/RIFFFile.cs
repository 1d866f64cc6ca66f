/*
 * Reads a RIFF/WAVE byte image into header fields, 16-bit samples, cue points and adtl labels and
 * notes, and writes samples back out as PCM or as MS ADPCM. Read walks the chunks in file order
 * and carries state between them: a fact chunk sets SampleLength, which the later ADPCM data case
 * needs, and labels and notes look up cue points read earlier from the cue chunk. Decoding and
 * encoding share the adaptation table, and ReadNibble keeps half a byte between calls in instance
 * fields. MergeDataSections is a separate static helper that trims each sample array near its ends
 * and joins the arrays.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace GaltaRa.Common.FlightSimulator.Sounds.ATC.WAV
{
    public class RIFFFile
    {
        public RIFFHeader Header { get; private set; } = new RIFFHeader();
        public FactChunk FactChunk { get; private set; }

        /// <summary>
        /// Sample count. It is set from a fact body's first four bytes or from the PCM data length,
        /// and it sizes the decoded ADPCM array.
        /// </summary>
        internal uint SampleLength;

        /// <summary>
        /// Samples that Read produced or that Save will write; Save treats this as the whole sample
        /// stream.
        /// </summary>
        public short[] data { get; set; }
        /// <summary>
        /// Indexed by an unsigned 4-bit code (0–15). The step size is multiplied by the entry and
        /// divided by 256, so entries above 256 enlarge the step and smaller ones shrink it.
        /// </summary>
        private readonly short[] AdaptationTable = new short[] {
            230, 230, 230, 230, 307, 409, 512, 614,
            768, 614, 512, 409, 307, 230, 230, 230
        };

        public CueChunk CueChunk { get; private set; }

        public AssociatedDataListChunk AssociatedDataListChunk { get; private set; }

        /// <summary>
        /// Parses a whole file image and throws FileLoadException when a tag is wrong or a size
        /// does not fit the buffer. A member is overwritten only when its chunk appears, so a
        /// second Read on the same instance keeps chunks left over from the first.
        /// </summary>
        public void Read(byte[] bytes)
        {
            // ASCII encoding makes ReadChars(4) consume exactly one byte per tag character.
            using (BinaryReader br = new BinaryReader(new MemoryStream(bytes), Encoding.ASCII))
            {
                //Assuming the file has the integer 1179011410 as the first 4 bytes
                if (br.ReadInt32() != Header.ChunkID)
                    throw new FileLoadException("The stream does not contain wave data");

                // Stored only. The chunk walk below is bounded by the buffer length, not by this
                // value.
                Header.ChunkSize = br.ReadInt32();
                if (br.ReadInt32() != Header.Format)
                    throw new FileLoadException("The stream does not contain wave data");

                // Steps over the fmt tag at offset 12 without checking it; the layout assumes fmt
                // follows WAVE directly.
                br.ReadInt32();

                //Read the rest of the standard header
                Header.Subchunk1Size = br.ReadInt32();
                Header.AudioFormat = br.ReadInt16();
                Header.NumChannels = br.ReadInt16();
                Header.SampleRate = br.ReadInt32();
                Header.ByteRate = br.ReadInt32();
                Header.BlockAlign = br.ReadInt16();
                Header.BitsPerSample = br.ReadInt16();

                //If it is not PCM, Read ADPCM Data
                if (Header.AudioFormat != 1)
                {
                    // Non-PCM formats add two 16-bit fields here: the extra-format length and the
                    // samples per block.
                    short extraFormatLength = br.ReadInt16();
                    Header.SamplesPerBlock = br.ReadInt16();
                    if (extraFormatLength > 0)
                    {
                        // Number of coefficient pairs. Each pair is two 16-bit values read in file
                        // order.
                        short coefCount = br.ReadInt16();
                        if (coefCount < 0)
                            throw new FileLoadException("The stream does not contain wave data");
                        Header.ADPCMCoefs = new ADPCMCoef[coefCount];
                        for (int i = 0; i < Header.ADPCMCoefs.Length; i++)
                        {
                            Header.ADPCMCoefs[i] = new ADPCMCoef();
                            Header.ADPCMCoefs[i].Coef1 = br.ReadInt16();
                            Header.ADPCMCoefs[i].Coef2 = br.ReadInt16();
                        }
                    }
                }
                // Moves to the end of the fmt chunk, past any bytes not read above.
                br.BaseStream.Position = 20 + Header.Subchunk1Size;

                //Consider all the different blocks
                while (br.BaseStream.Position + 8 <= bytes.Length)
                {
                    // Chunk tags are read as four ASCII characters; a skipped or unknown tag's
                    // body is stepped over by its size (an unknown odd-sized body also by its pad
                    // byte), and a tail shorter than a chunk header (a pad byte) ends the walk.
                    string subchunk = new string(br.ReadChars(4));
                    switch (subchunk)
                    {
                        case "data":
                            int dataSize = br.ReadInt32();
                            // For PCM, the halved byte count must fit in the rest of the buffer,
                            // and an odd last byte is dropped. For example, a dataSize of 1001
                            // gives 500 samples that need 1000 bytes.
                            if (dataSize < 0 || (Header.AudioFormat == 1 && (long)(dataSize / 2) * 2 > Remaining(br)))
                                throw new FileLoadException("The stream does not contain wave data");
                            // Body end. The position is reset to it after decoding, so block bytes
                            // past the last needed sample are skipped.
                            long endBytePos = br.BaseStream.Position + dataSize;
                            if (Header.AudioFormat == 1)//If Header.AudioFormat == 1 it is PCM
                            {
                                data = new short[dataSize / 2];
                                for (int i = 0; i < data.Length; i++)
                                {
                                    data[i] = br.ReadInt16();
                                }
                                SampleLength = (uint)data.Length;
                            }
                            else if (Header.AudioFormat == 2)//If Header.AudioFormat == 2 it is MSADPCM
                            {
                                int index = 0;
                                // Each ADPCM byte holds two samples, which bounds the allocation
                                // by the bytes left. Without an earlier fact chunk or PCM data,
                                // SampleLength is 0 and nothing is decoded.
                                if ((long)SampleLength > Remaining(br) * 2)
                                    throw new FileLoadException("The stream does not contain wave data");
                                data = new short[SampleLength];

                                // Each pass decodes one block: a 7-byte header (predictor index,
                                // step size and two seed samples) followed by SamplesPerBlock − 2
                                // nibbles. The loop ends once SampleLength samples are stored, not
                                // at the chunk end.
                                while (index < SampleLength)
                                {
                                    byte bpred = br.ReadByte();
                                    short iDelta = br.ReadInt16();
                                    short iSamp1 = br.ReadInt16();
                                    short iSamp2 = br.ReadInt16();

                                    // The predictor index is checked only when the block has
                                    // nibbles to decode, because only those use the coefficients.
                                    if (Header.SamplesPerBlock > 2 && (Header.ADPCMCoefs == null || bpred >= Header.ADPCMCoefs.Length))
                                        throw new FileLoadException("The stream does not contain wave data");

                                    // The older seed (iSamp2) is output first, then the newer one.
                                    if (index < SampleLength)
                                        data[index++] = iSamp2;
                                    if (index < SampleLength)
                                        data[index++] = iSamp1;



                                    for (int i = 0; i < Header.SamplesPerBlock - 2; i++)
                                    {
                                        // Prediction from the two previous samples, with 8
                                        // fractional bits. For example, iSamp1 100, iSamp2 80,
                                        // Coef1 256 and Coef2 0 give 100.
                                        int num = ((iSamp1 * Header.ADPCMCoefs[bpred].Coef1) + (iSamp2 * Header.ADPCMCoefs[bpred].Coef2)) / 256;
                                        short nib = ReadNibble(br);
                                        short sample = nib;
                                        // Sign-extends the 4-bit code: 15 becomes −1 and 8 becomes
                                        // −8. The unsigned nib still indexes the adaptation table.
                                        if ((nib & 8) != 0)
                                            sample |= -16;
                                        // Prediction plus the step times the signed code, then
                                        // clamped to the 16-bit range.
                                        int iOut = num + (((int)iDelta) * (int)sample);
                                        if (iOut > 32767)
                                            iOut = 32767;
                                        if (iOut < -32768)
                                            iOut = -32768;
                                        // With iDelta 16 and nibble 4 (table entry 307), the step
                                        // becomes 16 × 307 / 256 = 19. The step is held at 16 or
                                        // more.
                                        iDelta = (short)((iDelta * AdaptationTable[nib]) / 256);
                                        if (iDelta < 16)
                                            iDelta = 16;

                                        // Guards the final, partial block from writing past
                                        // SampleLength.
                                        if (index < SampleLength)
                                            data[index++] = (short)iOut;

                                        iSamp2 = iSamp1;
                                        iSamp1 = (short)iOut;
                                    }
                                }
                            }
                            // Realigns to the body end whatever the decoder consumed.
                            br.BaseStream.Position = endBytePos;
                            break;
                        case "fact":
                            FactChunk = new FactChunk();
                            int length = br.ReadInt32();
                            // The body's first four bytes are read as the sample count, so a body
                            // shorter than 4 is rejected. The body must also fit in the buffer.
                            if (length < 4 || length > Remaining(br))
                                throw new FileLoadException("The stream does not contain wave data");

                            FactChunk.Data = new byte[length];
                            for (int i = 0; i < length; i++)
                            {
                                FactChunk.Data[i] = br.ReadByte();
                            }
                            SampleLength = BitConverter.ToUInt32(FactChunk.Data, 0);
                            break;
                        case "wavl": //Skip
                        case "slnt": //Skip
                            // Steps over the body by its size, with no pad rounding.
                            br.BaseStream.Position = br.ReadUInt32() + br.BaseStream.Position;
                            break;
                        case "cue ":
                            CueChunk = new CueChunk();

                            br.ReadInt32();
                            int numCuePoints = br.ReadInt32();
                            // Each cue point is six 32-bit fields, 24 bytes. The product is
                            // computed as a long so that a large count cannot overflow past the
                            // check.
                            if (numCuePoints < 0 || (long)numCuePoints * 24 > Remaining(br))
                                throw new FileLoadException("The stream does not contain wave data");

                            // Reads exactly numCuePoints entries in file order into the new chunk.
                            while (CueChunk.NumberCuePoints != numCuePoints)
                            {
                                CuePoint cuePoint = new CuePoint();
                                cuePoint.ID = br.ReadInt32();
                                cuePoint.Position = br.ReadInt32();
                                cuePoint.DataChunkID = br.ReadInt32();
                                cuePoint.ChunkStart = br.ReadInt32();
                                cuePoint.BlockStart = br.ReadInt32();
                                cuePoint.SampleOffset = br.ReadInt32();

                                CueChunk.CuePoints.Add(cuePoint);
                            }
                            break;
                        case "plst": //Skip
                            br.BaseStream.Position = br.ReadUInt32() + br.BaseStream.Position;
                            break;
                        case "LIST":
                        case "list":
                            // Position just after the list body, taken once the size is read; the
                            // 4-byte list type counts inside that size.
                            int list_end = br.ReadInt32() + (int)br.BaseStream.Position;
                            // Only an associated data list holds labels and notes; another list,
                            // such as INFO, is stepped over.
                            if (new string(br.ReadChars(4)) != "adtl")
                            {
                                br.BaseStream.Position = list_end;
                                break;
                            }
                            // Each adtl list replaces any earlier one.
                            AssociatedDataListChunk = new AssociatedDataListChunk();
                            while (br.BaseStream.Position < list_end)
                            {
                                subchunk = new string(br.ReadChars(4));
                                switch (subchunk)
                                {
                                    case "labl":
                                        int labelLength = br.ReadInt32();
                                        int labelCueID = br.ReadInt32();

                                        // Single throws unless exactly one cue point has this ID,
                                        // and CueChunk must already exist, so the cue chunk has to
                                        // precede the list. The text length is the size rounded up
                                        // to even, less the cue ID. For example, size 9 (ID plus
                                        // "Tail" and its null) reads 10 − 4 = 6 characters,
                                        // trimmed to "Tail".
                                        var labelChunk = new LabelChunk
                                        {
                                            CuePoint = CueChunk.CuePoints.Where(n => n.ID == labelCueID).Single(),
                                            Text = ReadText(br, ((labelLength + 1) & ~1) - 4)
                                        };

                                        AssociatedDataListChunk.Chunks.Add(labelChunk);
                                        break;
                                    case "note":
                                        int noteLength = br.ReadInt32();
                                        int noteCueID = br.ReadInt32();

                                        // Same cue lookup and text-length rule as for labels.
                                        var noteChunk = new NoteChunk
                                        {
                                            CuePoint = CueChunk.CuePoints.Where(n => n.ID == noteCueID).Single(),
                                            Text = ReadText(br, ((noteLength + 1) & ~1) - 4)
                                        };

                                        AssociatedDataListChunk.Chunks.Add(noteChunk);
                                        break;
                                    case "ltxt":
                                        // Labeled-text entries are stepped over by their size
                                        // rounded up to even.
                                        br.BaseStream.Position = ((br.ReadUInt32() + 1) & ~1u) + br.BaseStream.Position;
                                        break;
                                    default:
                                        br.BaseStream.Position = ((br.ReadUInt32() + 1) & ~1u) + br.BaseStream.Position;
                                        break;
                                }
                            }
                            break;
                        case "smpl": //Skip
                        case "inst": //Skip
                            // Stepped over by size with no pad rounding, unlike the default case.
                            br.BaseStream.Position = br.ReadUInt32() + br.BaseStream.Position;
                            break;
                        default:
                            // Unknown chunk: steps over the size rounded up to even, so a body of
                            // 5 advances 6 bytes.
                            br.BaseStream.Position = ((br.ReadUInt32() + 1) & ~1u) + br.BaseStream.Position;
                            break;
                    }
                }
            }
        }

        private static long Remaining(BinaryReader br)
        {
            // Bytes left from the current position to the end of the stream.
            return br.BaseStream.Length - br.BaseStream.Position;
        }

        /// <summary>
        /// Rejects a negative length and clamps to the bytes left, so text at the end of a
        /// truncated buffer is read only as far as it goes. Trim also removes surrounding
        /// whitespace.
        /// </summary>
        private static string ReadText(BinaryReader br, int length)
        {
            if (length < 0)
                throw new FileLoadException("The stream does not contain wave data");
            // Callers pass the chunk length with its pad byte, less the 4-byte cue ID already
            // read; the trailing null and pad are trimmed off.
            return new string(br.ReadChars((int)Math.Min(length, Remaining(br)))).TrimEnd('\0').Trim();
        }

        /// <summary>
        /// The high nibble of each byte comes first, then the low nibble from the cached byte. The
        /// state lives in fields, so it carries across blocks and across Read calls.
        /// </summary>
        private bool firstNibbleRead = true;
        private byte nibbleReadByte;
        private short ReadNibble(BinaryReader br)
        {
            if (firstNibbleRead)
            {
                nibbleReadByte = br.ReadByte();
                firstNibbleRead = false;
                return (short)(nibbleReadByte >> 4);
            }
            else
            {
                firstNibbleRead = true;
                return (short)(nibbleReadByte & 0xf);
            }
        }

        /// <summary>
        /// FileMode.Create replaces any existing file at location.
        /// </summary>
        public void Save(string location)
        {
            using (FileStream fs = new FileStream(location, FileMode.Create))
            {
                byte[] bytes = Save();
                fs.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Builds the image in memory. Format 1 writes RIFF, a 16-byte fmt and the data chunk.
        /// Format 2 re-encodes data as MS ADPCM. Any other format returns null.
        /// </summary>
        public byte[] Save()
        {
            byte[] arr = null;

            if (Header.AudioFormat == 1)
            {
                // RIFF + subsize + WAVE + fmt + subsize + 16 bytes (if PCM) + data
                int wavFileLength = data.Length * 2 + 4 + 8 + 16 + 8;
                // The 8 extra bytes are the RIFF tag and size. For example, 100 samples give 200 +
                // 36 = 236, an array of 244 bytes, and a RIFF size of 236.
                arr = new byte[wavFileLength + 8];

                using (BinaryWriter bw = new BinaryWriter(new MemoryStream(arr, true), Encoding.ASCII))
                {
                    bw.Write(Header.ChunkID);
                    // The RIFF size excludes its own tag and size field.
                    bw.Write(arr.Length - 8);
                    bw.Write(Header.Format);

                    bw.Write(Header.Subchunk1ID);
                    // PCM's fmt body is fixed at 16 bytes, whatever Subchunk1Size was read.
                    bw.Write(16);

                    bw.Write(Header.AudioFormat);
                    bw.Write(Header.NumChannels);
                    bw.Write(Header.SampleRate);
                    bw.Write(Header.ByteRate);
                    bw.Write(Header.BlockAlign);
                    bw.Write(Header.BitsPerSample);

                    if (data != null)
                    {
                        int samples_length = data.Length * 2;

                        bw.Write(1635017060);
                        bw.Write((UInt32)samples_length);
                        for (int i = 0; i < data.Length; i++)
                        {
                            bw.Write(data[i]);
                        }
                    }
                }
            }
            else if (Header.AudioFormat == 2)
            {
                // The adtl list's computed size is added to the total length.
                int list_length = 0;
                if (AssociatedDataListChunk != null)
                    list_length = AssociatedDataListChunk.Size;

                int total_length = 82 + list_length;

                // Ceiling division into 500-sample blocks. For example, 1001 samples give 3
                // blocks, so 768 bytes of blocks plus the 8-byte data header.
                int blocks_count = (data.Length + 500 - 1) / 500;
                int DATA_LENGTH = blocks_count * 256 + 8; //Count the data and the 8 bytes with "data" and the length

                arr = new byte[total_length + DATA_LENGTH];

                using (BinaryWriter bw = new BinaryWriter(new MemoryStream(arr, true), Encoding.ASCII))
                {
                    bw.Write(Header.ChunkID);
                    bw.Write(arr.Length - 8);
                    bw.Write(Header.Format);

                    bw.Write(Header.Subchunk1ID);
                    bw.Write(Header.Subchunk1Size);

                    bw.Write(Header.AudioFormat);
                    bw.Write(Header.NumChannels);
                    bw.Write(Header.SampleRate);
                    // The header describes the encoder's blocks: 500 samples in 256 bytes.
                    bw.Write(Header.SampleRate * 256 / 500);
                    // Block alignment: each encoded block is 256 bytes.
                    bw.Write((Int16)256);
                    bw.Write(Header.BitsPerSample);

                    if (FactChunk != null)
                    {
                        // 4 bytes per coefficient pair, plus 4 for the samples-per-block and count
                        // fields.
                        bw.Write((Int16)((Header.ADPCMCoefs.Length * 4) + 4));   // Extra Format length
                        // 2 seed samples plus 498 nibbles make 500 samples, and 7 header bytes
                        // plus 249 nibble bytes make 256.
                        bw.Write((Int16)500);    // Samples per block
                        bw.Write((Int16)Header.ADPCMCoefs.Length);

                        // Write Coefs
                        foreach (var coef in Header.ADPCMCoefs)
                        {
                            bw.Write(coef.Coef1);
                            bw.Write(coef.Coef2);
                        }

                        bw.Write(1952670054);
                        bw.Write(FactChunk.Size);
                        // The sample count written is data.Length, not the first four bytes of the
                        // stored fact body.
                        bw.Write(data.Length);
                    }

                    if (data != null)
                    {
                        //Write the data
                        {
                            bw.Write(1635017060); //Write "data" to document
                            int blocksize = (data.Length + 500 - 1) / 500 * 256;
                            bw.Write((UInt32)blocksize);

                            UInt32 iInSample = 0;
                            // Every block uses predictor 6, so ADPCMCoefs needs at least seven
                            // pairs. The step starts at 16 and carries over from block to block.
                            Byte bpred = 0x6;
                            Int16 iDelta = 16;

                            for (int block = 0; block < (data.Length + 500 - 1)
                                / 500; block++)
                            {
                                bw.Write(bpred);//write predictor
                                bw.Write(iDelta);//write delta

                                Int16 iSamp1 = 0;
                                Int16 iSamp2 = 0;

                                // The first sample seeds iSamp1 and the second seeds iSamp2.
                                // Writing iSamp2 first means the decoder reads it as its iSamp1
                                // and outputs the older sample first, so the samples come back in
                                // order.
                                if (iInSample < data.Length)
                                    iSamp1 = data[iInSample++];

                                if (iInSample < data.Length)
                                    iSamp2 = data[iInSample++];

                                bw.Write(iSamp2);//write 2nd sample
                                bw.Write(iSamp1);//write 1st sample

                                Byte out_nibble = 0;
                                // 498 codes per block; positions past the end of data encode zero
                                // samples.
                                for (int b = 0; b < 498; b++)
                                {
                                    Int16 sample = 0;
                                    if (iInSample < data.Length)
                                        sample = data[iInSample++];

                                    // Here iSamp2 is the newer sample, the reverse of the
                                    // decoder's naming, so Coef1 still weights the newer sample.
                                    int snum = ((iSamp2 * Header.ADPCMCoefs[bpred].Coef1) + (iSamp1 * Header.ADPCMCoefs[bpred].Coef2)) / 256;
                                    // Quantised step count, clamped to −8..7. For example, sample
                                    // 500, prediction 100 and iDelta 16 give 400 / 16 = 25,
                                    // clamped to 7.
                                    int difference = (sample - snum) / iDelta;
                                    if (difference > 7)
                                        difference = 7;
                                    if (difference < -8)
                                        difference = -8;

                                    //store the received value into the header nibble (made up of 2 nibbles)
                                    if (b % 2 == 0)
                                        out_nibble = (byte)(difference & 0x0f);
                                    else
                                    {
                                        // Even codes go in the high nibble and odd codes in the
                                        // low nibble, the order in which ReadNibble returns them.
                                        Byte val = (Byte)(((Byte)(out_nibble << 4)) | (Byte)(difference & 0x0f));
                                        bw.Write(val);
                                    }
                                    // Rebuilds the sample the way the decoder will, so the
                                    // encoder's history matches the decoder's.
                                    int iOut = snum + (iDelta * difference);

                                    if (iOut > 32767)
                                        iOut = 32767;
                                    if (iOut < -32768)
                                        iOut = -32768;
                                    sample = (Int16)iOut;
                                    // Adapts from the unsigned nibble, as the decoder does, so
                                    // both sides keep the same step.
                                    iDelta = (Int16)(iDelta * AdaptationTable[difference & 0x0f] / 256);
                                    if (iDelta < 16)
                                        iDelta = 16;

                                    iSamp1 = iSamp2;
                                    iSamp2 = sample;
                                }
                            }
                        }
                    }
                }

            }
            return arr;
        }

        /// <summary>
        /// Joins the arrays in order after trimming each one. The start moves to the first of up to
        /// 50 leading positions where the checked pair is within ±99 or goes from positive to
        /// negative. The end moves back within 50 positions by a matching test. An array with no
        /// such position keeps its full range. Empty arrays contribute nothing, and rawData and
        /// each element must be non-null.
        /// </summary>
        public static short[] MergeDataSections(short[][] rawData)
        {
            int[] indexBegins = new int[rawData.Length];
            int[] indexEnds = new int[rawData.Length];

            int len = 0;
            for (int i = 0; i < rawData.Length; i++)
            {
                if (rawData[i].Length != 0)
                {
                    indexBegins[i] = 0;
                    indexEnds[i] = rawData[i].Length - 1;
                    for (int j = indexBegins[i]; j < rawData[i].Length - 1 && j - indexBegins[i] < 50; j++)
                    {
                        bool found = false;
                        short val1 = rawData[i][j];
                        short val2 = 0;
                        if (i < rawData.Length - 1 && j + 1 < rawData[i].Length - 1)
                            val2 = rawData[i][j + 1];

                        if (val1 < 100 && val1 > -100 && val2 < 100 && val2 > -100)
                            found = true;
                        else if (val1 > 0 && val2 < 0)
                            found = true;

                        if (found)
                        {
                            indexBegins[i] = j;
                            break;
                        }
                    }

                    // Stops at j = 1, since j − 1 must stay a valid index.
                    for (int j = indexEnds[i]; j > 0 && indexEnds[i] - j < 50; j--)
                    {
                        bool found = false;
                        short val1 = rawData[i][j];
                        short val2 = rawData[i][j - 1];

                        if (val1 < 100 && val1 > -100 && val2 < 100 && val2 > -100)
                            found = true;
                        else if (val1 < 0 && val2 > 0)
                            found = true;

                        if (found)
                        {
                            indexEnds[i] = j;
                            break;
                        }
                    }
                    // Inclusive count. For example, begin 3 and end 96 keep 94 samples.
                    len += indexEnds[i] - indexBegins[i] + 1;
                }
            }
            short[] fileData = new short[len];
            int wpos = 0;

            for (int i = 0; i < rawData.Length; i++)
            {
                if (rawData[i].Length != 0)
                {
                    int dataLen = indexEnds[i] - indexBegins[i] + 1;
                    // Copies the trimmed range, in order, into the output right after the previous
                    // array's samples.
                    Array.Copy(rawData[i], indexBegins[i], fileData, wpos, dataLen);
                    wpos += dataLen;
                }
            }
            return fileData;
        }
    }
}
