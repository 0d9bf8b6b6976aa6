/*
 * Holds one goods entry for a PUE7 device as typed fields and converts it between a binary stream
 * (DoSerialize and DoDeserialize), an ordered list of strings (GetValues and DoSetValues), and
 * objects for editing. Create builds an empty record and passes the bytes to the base class's
 * Serializer, which reaches DoDeserialize. The binary order and the string order differ: the
 * binary form starts with name, code, codeEan13, id, while the string list and the Sequential
 * numbers start with id. In both forms the last three values (two output masks and poprawkaMax)
 * are read inside a try block, so input that stops before them still loads. The two ScaleOutputs
 * objects read and write the mask fields through delegates, so the masks are the only stored state
 * for outputs.
 */
using System;
using System.IO;
using Rendatro.Communication;
using Rendatro.Communication.Localization;
using Rendatro.Streaming;
using System.Collections.Generic;
using System.ComponentModel;

namespace Rendatro.Devices.PUE7.Database
{
    /// <summary>
    /// The Sequential indexes run from 0 to 32 with no gaps and match each value's position in
    /// GetValues and DoSetValues, not its position in the binary stream.
    /// </summary>
    public class GoodsRecord : SequentialSerializer
    {
        /// <summary>
        /// Created once in the constructor and never replaced; the WyjscDozowania setter changes
        /// the mask rather than this reference.
        /// </summary>
        ScaleOutputs _WyjscDozowania;
        ScaleOutputs _WyjscDozowaniaFast;

        /// <summary>
        /// A false result from the base Serializer becomes InvalidDataException; exceptions thrown
        /// while reading the fields before the optional tail are not caught here and reach the
        /// caller unchanged.
        /// </summary>
        public static GoodsRecord Create(byte[] input)
        {
            GoodsRecord newRecord = new GoodsRecord();
            if (!newRecord.Serializer.Deserialize(input))
                throw new InvalidDataException("Input can't be deserialized");
            return newRecord;
        }

        #region variables

        private UInt32 ___id;
        private String ___name;
        private String ___code;
        private UInt64 ___codeEan13;
        private Double ___masa;
        private Double ___massFast;
        private Int32 ___power;
        private Int32 ___powerFast;
        private Int32 ___chuteTime;
        private Double ___tara;
        private ETypKontroliKTP ___trybKtp;
        private Int32 ___szarza;
        private Double ___cena;
        private Double ___Progi_Min;
        private Double ___Progi_Max;
        private UInt32 ___idEtyk;
        private UInt32 ___idEtykZ;
        private UInt32 ___idEtykZZ;
        private Double ___gestosc;
        private EUnitKTP ___unitKtp;
        private UInt16 ___liczbaDniWaznosci;
        private Double ___vat;
        private DateTime ___dateTime;
        private string ___description;
        private string ___ingredients;
        private byte ___liczbaPorcji;
        private double ___poprawkaKanal1;
        private double ___poprawkaKanal2;
        private double ___poprawkaKanal3;
        private double ___poprawkaKanal4;
        /// <summary>
        /// These masks and poprawkaMax start at 0 like every other backing field, and they stay 0
        /// when Create gets input that ends before the optional tail.
        /// </summary>
        private int ___maskaWyjscDozowania;
        private int ___maskaWyjscDozowaniaSzybkiego;
        private double ___poprawkaMax;
        #endregion

        #region prop Name
        /// <summary>
        /// Index 1 in the string list, but name is the first value in the binary stream.
        /// </summary>
        [Sequential(1)]
        [DisplayNameEx("name")]
        public String name
        {
            get { return ___name; }
            set { ___name = value; }
        }
        #endregion

        #region prop Code
        [Sequential(2)]
        [DisplayNameEx("code")]
        public String code
        {
            get { return ___code; }
            set { ___code = value; }
        }
        #endregion

        #region prop CodeEan13
        [Sequential(3)]
        [DisplayNameEx("codeEan13")]
        public UInt64 codeEan13
        {
            get { return ___codeEan13; }
            set { ___codeEan13 = value; }
        }
        #endregion

        #region prop Id
        /// <summary>
        /// Index 0 although declared after name and code: id comes first in the string list but
        /// fourth in the binary stream.
        /// </summary>
        [Sequential(0)]
        [DisplayNameEx("id")]
        public UInt32 id
        {
            get { return ___id; }
            set { ___id = value; }
        }
        #endregion

        #region prop Masa
        [Sequential(4)]
        [DisplayNameEx("masa")]
        public Double masa
        {
            get { return ___masa; }
            set { ___masa = value; }
        }
        #endregion

        #region prop elMassFast
        [Sequential(5)]
        [DisplayNameEx("massFast")]
        public double massFast
        {
            get { return ___massFast; }
            set { ___massFast = value; }
        }
        #endregion

        #region prop power
        [Sequential(6)]
        [DisplayNameEx("power")]
        public int power
        {
            get { return ___power; }
            set { ___power = value; }
        }
        #endregion

        #region prop powerFast
        [Sequential(7)]
        [DisplayNameEx("powerFast")]
        public int powerFast
        {
            get { return ___powerFast; }
            set { ___powerFast = value; }
        }
        #endregion

        #region prop chuteTime
        [Sequential(8)]
        [DisplayNameEx("chuteTime")]
        public int chuteTime
        {
            get { return ___chuteTime; }
            set { ___chuteTime = value; }
        }
        #endregion

        #region prop tara
        [Sequential(9)]
        [DisplayNameEx("tara")]
        public double tara
        {
            get { return ___tara; }
            set { ___tara = value; }
        }
        #endregion

        #region prop trybKtp
        [Sequential(10)]
        [DisplayNameEx("trybKtp")]
        public ETypKontroliKTP trybKtp
        {
            get { return ___trybKtp; }
            set { ___trybKtp = value; }
        }
        #endregion

        #region prop SzarzaNr
        [Sequential(11)]
        [DisplayNameEx("szarza")]
        public Int32 szarza
        {
            get { return ___szarza; }
            set { ___szarza = value; }
        }
        #endregion

        #region prop elCena
        [Sequential(12)]
        [DisplayNameEx("cena")]
        public double cena
        {
            get { return ___cena; }
            set { ___cena = value; }
        }
        #endregion

        #region prop elProg_Min
        [Sequential(13)]
        [DisplayNameEx("Progi_Min")]
        public double Progi_Min
        {
            get { return ___Progi_Min; }
            set { ___Progi_Min = value; }
        }
        #endregion

        #region prop elProg_Max
        [Sequential(14)]
        [DisplayNameEx("Progi_Max")]
        public double Progi_Max
        {
            get { return ___Progi_Max; }
            set { ___Progi_Max = value; }
        }
        #endregion

        #region prop elEtyk
        [Sequential(15)]
        [DisplayNameEx("idEtyk")]
        public uint idEtyk
        {
            get { return ___idEtyk; }
            set { ___idEtyk = value; }
        }
        #endregion

        #region prop elEtykZ
        [Sequential(16)]
        [DisplayNameEx("idEtykZ")]
        public uint idEtykZ
        {
            get { return ___idEtykZ; }
            set { ___idEtykZ = value; }
        }
        #endregion

        #region prop elEtykZZ
        [Sequential(17)]
        [DisplayNameEx("idEtykZZ")]
        public uint idEtykZZ
        {
            get { return ___idEtykZZ; }
            set { ___idEtykZZ = value; }
        }
        #endregion

        #region prop elGestosc
        [Sequential(18)]
        [DisplayNameEx("gestosc")]
        public double gestosc
        {
            get { return ___gestosc; }
            set { ___gestosc = value; }
        }
        #endregion

        #region prop elUnitKtp
        [Sequential(19)]
        [DisplayNameEx("unitKtp")]
        public EUnitKTP unitKtp
        {
            get { return ___unitKtp; }
            set { ___unitKtp = value; }
        }
        #endregion

        #region prop liczbaDniWaznosci
        [Sequential(20)]
        [DisplayNameEx("liczbaDniWaznosci")]
        public ushort liczbaDniWaznosci
        {
            get { return ___liczbaDniWaznosci; }
            set { ___liczbaDniWaznosci = value; }
        }
        #endregion 

        #region prop elVat
        [Sequential(21)]
        [DisplayNameEx("vat")]
        public double vat
        {
            get { return ___vat; }
            set { ___vat = value; }
        }
        #endregion

        #region prop elDateTime
        [Sequential(22)]
        [DisplayNameEx("dateTime")]
        public DateTime dateTime
        {
            get { return ___dateTime; }
            set { ___dateTime = value; }
        }
        #endregion

        [Sequential(23)]
        [DisplayNameEx("description")]
        public string description
        {
            get { return ___description; }
            set { ___description = value; }
        }

        [Sequential(24)]
        [DisplayNameEx("ingredients")]
        public string ingredients
        {
            get { return ___ingredients; }
            set { ___ingredients = value; }
        }

        [Sequential(25)]
        [DisplayNameEx("liczbaPorcji")]
        public byte liczbaPorcji
        {
            get { return ___liczbaPorcji; }
            set { ___liczbaPorcji = value; }
        }

        [Sequential(26)]
        [DisplayNameEx("poprawkaKanal1")]
        public double poprawkaKanal1
        {
            get { return ___poprawkaKanal1; }
            set { ___poprawkaKanal1 = value; }
        }

        [Sequential(27)]
        [DisplayNameEx("poprawkaKanal2")]
        public double poprawkaKanal2
        {
            get { return ___poprawkaKanal2; }
            set { ___poprawkaKanal2 = value; }
        }

        [Sequential(28)]
        [DisplayNameEx("poprawkaKanal3")]
        public double poprawkaKanal3
        {
            get { return ___poprawkaKanal3; }
            set { ___poprawkaKanal3 = value; }
        }

        [Sequential(29)]
        [DisplayNameEx("poprawkaKanal4")]
        public double poprawkaKanal4
        {
            get { return ___poprawkaKanal4; }
            set { ___poprawkaKanal4 = value; }
        }

        /// <summary>
        /// Hidden from property grids; it is edited through WyjscDozowania, whose object was built
        /// with delegates over this property.
        /// </summary>
        [Sequential(30)]
        [DisplayNameEx("maskaWyjscDozowania")]
        [Browsable(false)]
        public int maskaWyjscDozowania
        {
            get { return ___maskaWyjscDozowania; }
            set { ___maskaWyjscDozowania = value; }
        }

        [Sequential(31)]
        [DisplayNameEx("maskaWyjscDozowaniaSzybkiego")]
        [Browsable(false)]
        public int maskaWyjscDozowaniaSzybkiego
        {
            get { return ___maskaWyjscDozowaniaSzybkiego; }
            set { ___maskaWyjscDozowaniaSzybkiego = value; }
        }

        [Sequential(32)]
        [DisplayNameEx("poprawkaMax")]
        public double poprawkaMax
        {
            get { return ___poprawkaMax; }
            set { ___poprawkaMax = value; }
        }

        [DisplayNameEx("WyjscDozowania")]
        public ScaleOutputs WyjscDozowania
        {
            get
            {
                return _WyjscDozowania;
            }
            // A null assignment is ignored. Otherwise the value's text is parsed as base-2 digits
            // into the mask: "101" gives 5, and the cached _WyjscDozowania object is kept. Text
            // with any character other than 0 or 1 throws FormatException, and more than 32 digits
            // throws OverflowException. Exactly 32 digits beginning with 1 produce a negative
            // mask.
            set
            {
                if (value == null)
                    return;

                maskaWyjscDozowania = Convert.ToInt32(value.ToString(), 2);
            }
        }

        /// <summary>
        /// Same as WyjscDozowania, but backed by maskaWyjscDozowaniaSzybkiego.
        /// </summary>
        [DisplayNameEx("WyjscDozowaniaFast")]
        public ScaleOutputs WyjscDozowaniaFast
        {
            get
            {
                return _WyjscDozowaniaFast;
            }
            // A null assignment is ignored. A non-binary string or more than 32 digits throws, as
            // in the WyjscDozowania setter.
            set
            {
                if (value == null)
                    return;

                maskaWyjscDozowaniaSzybkiego = Convert.ToInt32(value.ToString(), 2);
            }
        }

        /// <summary>
        /// Each ScaleOutputs gets a getter and a setter lambda over its mask property, so the
        /// object and the mask share one value. Neither object is written to the binary or string
        /// form; only the two masks are.
        /// </summary>
        public GoodsRecord()
        {
            _WyjscDozowania = new ScaleOutputs(() => maskaWyjscDozowania, i => maskaWyjscDozowania = i);
            _WyjscDozowaniaFast = new ScaleOutputs(() => maskaWyjscDozowaniaSzybkiego, i => maskaWyjscDozowaniaSzybkiego = i);
        }

        #region methods
        /// <summary>
        /// Each Write here must be matched, in order and width, by a read in DoDeserialize; moving,
        /// adding or dropping one misaligns every field after it.
        /// </summary>
        protected override void DoSerialize(BinaryWriter writer)
        {
            // serialize all ordered properties.
            writer.Write(SerializedString(name));
            writer.Write(SerializedString(code));
            writer.Write(codeEan13);
            writer.Write(id);
            writer.Write(masa);
            writer.Write(massFast);
            writer.Write(power);
            writer.Write(powerFast);
            writer.Write(chuteTime);
            writer.Write(tara);
            // Cast to byte, so only the low byte of the enum value is written; DoDeserialize reads
            // it back with ReadByte.
            writer.Write((byte)trybKtp);
            writer.Write(szarza);
            writer.Write(cena);
            writer.Write(Progi_Min);
            writer.Write(Progi_Max);
            writer.Write(idEtyk);
            writer.Write(idEtykZ);
            writer.Write(idEtykZZ);
            writer.Write(gestosc);
            writer.Write((byte)unitKtp);
            writer.Write(liczbaDniWaznosci);
            writer.Write(vat);
            // The matching read takes 8 bytes as an Int64 and decodes them with
            // DateTime.FromBinary.
            writer.Write(SerializedDateTime(dateTime));
            writer.Write(SerializedString(description));
            // extended values only                                
            writer.Write(SerializedString(ingredients));
            writer.Write(liczbaPorcji);
            writer.Write(poprawkaKanal1);
            writer.Write(poprawkaKanal2);
            writer.Write(poprawkaKanal3);
            writer.Write(poprawkaKanal4);
            // These last three writes form the tail that DoDeserialize and DoSetValues treat as
            // optional.
            writer.Write(maskaWyjscDozowania);
            writer.Write(maskaWyjscDozowaniaSzybkiego);
            writer.Write(poprawkaMax);
        }

        /// <summary>
        /// Reads fields in the order DoSerialize writes them. The first 30 reads have no guard, so
        /// a stream that ends before poprawkaKanal4 is complete throws out of this method.
        /// </summary>
        protected override bool DoDeserialize(BinaryReader reader)
        {
            name = reader.ReadString();
            code = reader.ReadString();
            codeEan13 = reader.ReadUInt64();
            id = reader.ReadUInt32();
            masa = reader.ReadDouble();
            massFast = reader.ReadDouble();
            power = reader.ReadInt32();
            powerFast = reader.ReadInt32();
            chuteTime = reader.ReadInt32();
            tara = reader.ReadDouble();
            trybKtp = (ETypKontroliKTP)reader.ReadByte();
            szarza = reader.ReadInt32();
            cena = reader.ReadDouble();
            Progi_Min = reader.ReadDouble();
            Progi_Max = reader.ReadDouble();
            idEtyk = reader.ReadUInt32();
            idEtykZ = reader.ReadUInt32();
            idEtykZZ = reader.ReadUInt32();
            gestosc = reader.ReadDouble();
            unitKtp = (EUnitKTP)reader.ReadByte();
            liczbaDniWaznosci = reader.ReadUInt16();
            vat = reader.ReadDouble();
            // FromBinary restores both the ticks and the DateTimeKind from the 64-bit value.
            dateTime = DateTime.FromBinary(reader.ReadInt64());
            description = reader.ReadString();
            ingredients = reader.ReadString();
            liczbaPorcji = reader.ReadByte();
            poprawkaKanal1 = reader.ReadDouble();
            poprawkaKanal2 = reader.ReadDouble();
            poprawkaKanal3 = reader.ReadDouble();
            poprawkaKanal4 = reader.ReadDouble();
            // The tail is optional. If the stream ends or a read fails here, the exception is
            // swallowed and the tail fields not yet assigned keep their earlier values. For
            // example, a stream holding only the first mask sets maskaWyjscDozowania and leaves
            // the other two unchanged.
            try
            {
                maskaWyjscDozowania = reader.ReadInt32();
                maskaWyjscDozowaniaSzybkiego = reader.ReadInt32();
                poprawkaMax = reader.ReadDouble();
            }
            catch { }
            return true; // record is always valid  
        }

        /// <summary>
        /// Appends the 33 strings from GetValues in order; DoSetValues consumes them in that same
        /// order.
        /// </summary>
        protected override void DoGetValues(SequentialStringList writer)
        {
            writer.AddRange(GetValues());
        }

        /// <summary>
        /// Builds the string form with id first, matching the Sequential indexes. Doubles use the
        /// invariant number format, so 1.5 is always written with a dot whatever the current
        /// culture. Enums become their numeric byte text, for example "2", which DoSetValues turns
        /// back with Enum.Parse. The two masks use default ToString.
        /// </summary>
        private string[] GetValues()
        {
            return new string[] { 
                id.ToString(invariant),                                     
                SerializedString(name),                                     
                SerializedString(code),                                     
                codeEan13.ToString(invariant),                              
                masa.ToString(invariant.NumberFormat),                      
                massFast.ToString(invariant.NumberFormat),                  
                power.ToString(invariant),                                  
                powerFast.ToString(invariant),                              
                chuteTime.ToString(invariant),                              
                tara.ToString(invariant.NumberFormat),                      
                ((byte)trybKtp).ToString(invariant),                        
                szarza.ToString(invariant),                                 
                cena.ToString(invariant.NumberFormat),                      
                Progi_Min.ToString(invariant.NumberFormat),                 
                Progi_Max.ToString(invariant.NumberFormat),                 
                idEtyk.ToString(invariant),                                 
                idEtykZ.ToString(invariant),                                
                idEtykZZ.ToString(invariant),                               
                gestosc.ToString(invariant.NumberFormat),                   
                ((byte)unitKtp).ToString(invariant),                        
                liczbaDniWaznosci.ToString(invariant),                      
                vat.ToString(invariant.NumberFormat),                       
                dateTime.ToString(invariant),                               
                SerializedString(description),                              
                SerializedString(ingredients), //extended   
                liczbaPorcji.ToString(invariant),                           
                poprawkaKanal1.ToString(invariant.NumberFormat),            
                poprawkaKanal2.ToString(invariant.NumberFormat),            
                poprawkaKanal3.ToString(invariant.NumberFormat),            
                poprawkaKanal4.ToString(invariant.NumberFormat),      
                maskaWyjscDozowania.ToString(),                             
                maskaWyjscDozowaniaSzybkiego.ToString(),                    
                poprawkaMax.ToString(invariant)                             
            };
        }

        /// <summary>
        /// Consumes values in GetValues order, with each GetNext taking the next one, so skipping
        /// or adding a read shifts every later field. Integer parses use the current culture and
        /// doubles use the invariant number format.
        /// </summary>
        protected override void DoSetValues(SequentialStringList reader)
        {
            id = UInt32.Parse(reader.GetNext());
            // name and code pass through SerializedString; description and ingredients below are
            // assigned as read.
            name = SerializedString(reader.GetNext());
            code = SerializedString(reader.GetNext());
            codeEan13 = UInt64.Parse(reader.GetNext());
            masa = Double.Parse(reader.GetNext(), invariant.NumberFormat);
            massFast = double.Parse(reader.GetNext(), invariant.NumberFormat);
            power = Int32.Parse(reader.GetNext());
            powerFast = Int32.Parse(reader.GetNext());
            chuteTime = Int32.Parse(reader.GetNext());
            tara = double.Parse(reader.GetNext(), invariant.NumberFormat);
            // Enum.Parse accepts the numeric text that GetValues writes, such as "2", as well as a
            // member name compared without regard to case.
            trybKtp = (ETypKontroliKTP)Enum.Parse(typeof(ETypKontroliKTP), reader.GetNext(), true);
            szarza = Int32.Parse(reader.GetNext());
            cena = double.Parse(reader.GetNext(), invariant.NumberFormat);
            Progi_Min = double.Parse(reader.GetNext(), invariant.NumberFormat);
            Progi_Max = double.Parse(reader.GetNext(), invariant.NumberFormat);
            idEtyk = UInt32.Parse(reader.GetNext());
            idEtykZ = UInt32.Parse(reader.GetNext());
            idEtykZZ = UInt32.Parse(reader.GetNext());
            gestosc = double.Parse(reader.GetNext(), invariant.NumberFormat);
            unitKtp = (EUnitKTP)Enum.Parse(typeof(EUnitKTP), reader.GetNext(), true);
            liczbaDniWaznosci = UInt16.Parse(reader.GetNext());
            vat = double.Parse(reader.GetNext(), invariant.NumberFormat);
            // Parsed with the invariant culture, matching dateTime.ToString(invariant) in
            // GetValues.
            dateTime = DateTime.Parse(reader.GetNext(), invariant);
            description = reader.GetNext();
            ingredients = reader.GetNext(); //extended  

            // byte.Parse throws for text outside 0 to 255, and unlike the tail below this is not
            // caught.
            liczbaPorcji = byte.Parse(reader.GetNext());
            poprawkaKanal1 = double.Parse(reader.GetNext(), invariant.NumberFormat);
            poprawkaKanal2 = double.Parse(reader.GetNext(), invariant.NumberFormat);
            poprawkaKanal3 = double.Parse(reader.GetNext(), invariant.NumberFormat);
            poprawkaKanal4 = double.Parse(reader.GetNext(), invariant.NumberFormat);
            // As in DoDeserialize, the last three values are optional. Any exception from reading
            // or parsing them is swallowed, and the fields not yet assigned keep their previous
            // values.
            try
            {
                maskaWyjscDozowania = Int32.Parse(reader.GetNext());
                maskaWyjscDozowaniaSzybkiego = Int32.Parse(reader.GetNext());
                poprawkaMax = double.Parse(reader.GetNext(), invariant.NumberFormat);
            }
            catch { }
        }

        #endregion
    }
}
