using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using naloga_01.Properties;

using SDI = System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace naloga_01
{
    /// <summary>
    /// Main class for create window
    /// </summary>
    public partial class MainWindow : Window
    {
        //******************************************//
        //        Spremenljivke                     //
        //******************************************//

        /// <summary>
        /// Barvna paleta iz .lut datoteke
        /// </summary>
        Byte[,] barvnaPaleta;

        /// <summary>
        /// Slika iz .img datoteke
        /// </summary>
        Int16[,] img;

        /// <summary>
        /// Za stiskanje preberemo še parameter s katerim bomo lahko določili stiskan. faktor
        /// </summary>
        Int16 razlika;

        /// <summary>
        /// Objekt ki predstavlja oče v drevesu
        /// </summary>
        StiriskoDrevo oce;

        /// <summary>
        /// String v katerem bodo zapisani bajti ki jih preberemo iz datoteke ob dekompresiji
        /// </summary>
        String prebraniBajtiStisnjenegaDrevesa;

        /// <summary>
        /// Objekt ki predstavlja oče v dešifriranemnem drevesu
        /// </summary>
        StiriskoDrevo noviOce;

        /// <summary>
        /// Konstruktor za Main razred.
        /// </summary>
        public MainWindow()
        {
            // Both buttons below index barvnaPaleta when they draw, so they stay disabled until a
            // palette is loaded. Compression reads img, so it stays disabled until an image is
            // loaded or decompressed.
            InitializeComponent();

            //******************************************//
            //        Onemogočimo gumba za kompresijo   //
            //        in dekompresijo                   //
            //******************************************//
            btnOdpriIMG.IsEnabled = false;
            btnDekompresija.IsEnabled = false;
            btnStisniIMG.IsEnabled = false;
        }

        //******************************************//
        //        Odpremo in beremo                 //
        //        sliko in barvno paleto            //
        //******************************************//

        /// <summary>
        /// Dogodek ob kliku na gumb btnOdpriIMG. Tukaj preberemo IMG datoteko.
        /// </summary>
        private void BtnOdpriIMG_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "IMG datoteka (*.img)|*.img|All files (*.*)|*.*";
            if (ofd.ShowDialog() == true)
            {
                // A new image drops the previous compression tree.
                this.oce = null;
                int velikost_x = 512;
                int velikost_y = 512;

                lblIMG.Content = ofd.FileName;
                // The input must be a 512x512 image of little-endian 16-bit samples, which is
                // 524288 bytes. A shorter file makes ReadInt16 throw EndOfStreamException.
                img = new Int16[velikost_x, velikost_y];

                using (BinaryReader br = new BinaryReader(File.Open(ofd.FileName, FileMode.Open)))
                {
                    // The first index is the outer loop of the file. SetPixel(i, j) below uses it
                    // as x, so each run of 512 file values becomes one column of the bitmap.
                    for (int i = 0; i < velikost_x; i++)
                    {
                        for (int j = 0; j < velikost_y; j++)
                        {
                            img[i, j] = br.ReadInt16();
                        }
                    }
                }

                Bitmap b = new Bitmap(velikost_x, velikost_y);

                for (int i = 0; i < velikost_x; i++)
                {
                    for (int j = 0; j < velikost_y; j++)
                    {
                        // Maps the signed 12-bit range -2048..2047 onto palette indices 0..255.
                        // For example, 0 gives 2048/4095*255 ≈ 127.5, which truncates to 127, and
                        // 2047 gives 255. A value outside that range gives an index outside the
                        // palette.
                        double a = Convert.ToDouble(img[i, j] + 2048) / 4095.0 * 255;
                        b.SetPixel(i, j, System.Drawing.Color.FromArgb(barvnaPaleta[(int)a, 0], barvnaPaleta[(int)a, 1], barvnaPaleta[(int)a, 2]));
                    }
                }
                imgSlika.Source = bitmapToImage(b);
                b.Dispose();
                btnStisniIMG.IsEnabled = true;
            }
        }

        /// <summary>
        /// Dogodek beri .lut datoteko
        /// ko kilkne na gum BtnOdpriBP
        /// </summary>
        private void BtnOdpriBP_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "LUT datoteka (*.lut)|*.lut|All files (*.*)|*.*";
            if (ofd.ShowDialog() == true)
            {
                int velikost_x = 256;
                int velikost_y = 3;

                lblBP.Content = ofd.FileName;
                // The palette file holds 256 entries of 3 bytes each (768 bytes), read as red,
                // green, blue for FromArgb.
                barvnaPaleta = new Byte[velikost_x, velikost_y];

                // From this point both the image view and decompression can colour samples through
                // the palette.
                btnOdpriIMG.IsEnabled = true;
                btnDekompresija.IsEnabled = true;

                using (BinaryReader br = new BinaryReader(File.Open(ofd.FileName, FileMode.Open)))
                {
                    for (int i = 0; i < velikost_x; i++)
                    {
                        for (int j = 0; j < velikost_y; j++)
                        {
                            barvnaPaleta[i, j] = br.ReadByte();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pretvorba obremnja v BitmapImage
        /// </summary>
        private BitmapImage bitmapToImage(Bitmap bitmap)
        {
            using (var memory = new MemoryStream())
            {
                // The bitmap goes through an in-memory JPEG, so the shown picture is a lossy
                // encoding of the colours. The samples in img are not affected.
                bitmap.Save(memory, SDI.ImageFormat.Jpeg);
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad decodes the whole stream during EndInit. This lets the using block
                // dispose the MemoryStream while the returned image stays valid.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        //******************************************//
        //        Pomoč pri stiskanju               //
        //******************************************//

        /// <summary>
        /// Metoda klicana ob kliku na gumb btnStisniIMG
        /// </summary>
        private void BtnStisniIMG_Click(object sender, RoutedEventArgs e)
        {
            //******************************************//
            //        Shranimo parameter pred stiskanjem//
            //******************************************//
            if (Int16.TryParse(txtParameter.Text, out razlika) == false)
            {
                MessageBox.Show("Parameter stiskanja mora biti celo število.");
                return;
            }

            //******************************************//
            //        Počistimo prejšnji rezultat       //
            //******************************************//
            StiriskoDrevo.rez = "";

            //******************************************//
            //        Inicializiramo stiskalno drevo    //
            //******************************************//
            oce = new StiriskoDrevo();

            //******************************************//
            //        Mislim da je to dobra predpostav  //
            //******************************************//
            oce.setZadnjeDodanoVozlisce(oce);

            Console.WriteLine("Ustvarjam drevo ...");

            //******************************************//
            //        Na začetku imamo pa celotno sliko //
            //******************************************//
            this.rekurzivnoDeli(img, oce);

            Console.WriteLine("Finalizacija ...");

            //******************************************//
            //        Drevo bomo rekurz. binarizirali   //
            //******************************************//
            StiriskoDrevo.binarizacijaDrevesa(oce);

            //******************************************//
            //        Na koncu DODAMO DIMENZIJE SLIKE   //
            //******************************************//
            this.dodajDimenzijeSlike();

            //******************************************//
            //        Izpis v datoteko "out.bin"        //
            //******************************************//
            izpisVDatoteko(StiriskoDrevo.rez);

        }

        //******************************************//
        //        Metode za delitev kos             //
        //******************************************//

        /// <summary>
        /// Metoda za izračun prvo kvadranta pri deljenju kosa slike
        /// </summary>
        private short[,] izracunajPrviKvadrant(Int16[,] slika)
        {
            //******************************************//
            //     Najprej ugotovimo velikost           //
            //  polovice kosa slike                     //
            //******************************************//
            int delilniElement = slika.GetLength(0) / 2;

            //******************************************//
            //     Izračunamo meje kvadranta            //
            //******************************************//
            int spodnjaMejaX = 0;
            // Quadrant 1 is the low half of both indices, rows [0, h) and columns [0, h).
            int zgornjaMejaX = delilniElement;

            int spodnjaMejaY = 0;
            int zgornjaMejaY = delilniElement;

            return pomoznaKvadrant(slika, spodnjaMejaX, zgornjaMejaX, spodnjaMejaY, zgornjaMejaY, delilniElement);
        }

        /// <summary>
        /// Metoda za izračun drugega kvadranta pri deljenju kosa slike
        /// </summary>
        private short[,] izracunajDrugiKvadrant(Int16[,] slika)
        {
            //******************************************//
            //     Najprej ugotovimo velikost           //
            //  polovice kosa slike                     //
            //******************************************//
            int delilniElement = slika.GetLength(0) / 2;

            //******************************************//
            //     Izračunamo meje kvadranta            //
            //******************************************//
            int spodnjaMejaX = 0;
            // Quadrant 2 is the low half of the first index and the high half of the second index.
            int zgornjaMejaX = delilniElement;

            int spodnjaMejaY = delilniElement;
            int zgornjaMejaY = slika.GetLength(0);

            return pomoznaKvadrant(slika, spodnjaMejaX, zgornjaMejaX, spodnjaMejaY, zgornjaMejaY, delilniElement);
        }


        /// <summary>
        /// Metoda za izračun tretjega kvadranta pri deljenju kosa slike
        /// </summary>
        private short[,] izracunajTretjiKvadrant(Int16[,] slika)
        {
            //******************************************//
            //     Najprej ugotovimo velikost           //
            //  polovice kosa slike                     //
            //******************************************//
            int delilniElement = slika.GetLength(0) / 2;

            //******************************************//
            //     Izračunamo meje kvadranta            //
            //******************************************//
            int spodnjaMejaX = delilniElement;
            // Quadrant 3 is the high half of the first index and the low half of the second index.
            // The decoder uses the same numbering in zgradiSlikoIzDrevesaHelper.
            int zgornjaMejaX = slika.GetLength(0);

            int spodnjaMejaY = 0;
            int zgornjaMejaY = delilniElement;

            return pomoznaKvadrant(slika, spodnjaMejaX, zgornjaMejaX, spodnjaMejaY, zgornjaMejaY, delilniElement);
        }


        /// <summary>
        /// Metoda za izračun četrtega kvadranta pri deljenju kosa slike
        /// </summary>
        private short[,] izracunajCetrtiKvadrant(Int16[,] slika)
        {
            //******************************************//
            //     Najprej ugotovimo velikost           //
            //  polovice kosa slike                     //
            //******************************************//
            int delilniElement = slika.GetLength(0) / 2;

            //******************************************//
            //     Izračunamo meje kvadranta            //
            //******************************************//
            int spodnjaMejaX = delilniElement;
            // Quadrant 4 is the high half of both indices.
            int zgornjaMejaX = slika.GetLength(0);

            int spodnjaMejaY = delilniElement;
            int zgornjaMejaY = slika.GetLength(0);

            return pomoznaKvadrant(slika, spodnjaMejaX, zgornjaMejaX, spodnjaMejaY, zgornjaMejaY, delilniElement);
        }

        /// <summary>
        /// Pomozna metoda ki pri izračunu kvadrantov sliko deli po mejah ki smo jih izračunali
        /// v metodah zgoraj
        /// </summary>
        private Int16[,] pomoznaKvadrant(Int16[,] slika, int spodnjaMeja_x, int zgornjaMeja_x, int spodnjaMeja_y, int zgornjaMeja_y, int delilniElt)
        {
            //******************************************//
            //        Pripravimo polje in števca do delilniElt//
            //******************************************//
            Int16[,] rezultat = new Int16[delilniElt, delilniElt];
            // The source rectangle is h by h, so the write position moves to the next row of the
            // result after every h values. This copies the rectangle into a fresh h by h array in
            // the same order.
            int xSt = 0;
            int ySt = 0;

            //******************************************//
            //     Začnemo iterirati glede na           //
            //  meje ki smo jih dobili v metodi         //
            //  ki najprej izračuna polovico kosa       //
            //******************************************//
            for (int i = spodnjaMeja_x; i < zgornjaMeja_x; i++)
            {
                for (int j = spodnjaMeja_y; j < zgornjaMeja_y; j++)
                {
                    rezultat[xSt, ySt] = slika[i, j];
                    ySt++;
                    if (ySt >= delilniElt)
                    {
                        xSt++;
                        ySt = 0;
                    }
                }
            }

            return rezultat;
        }

        /// <summary>
        /// Rekurzivna metoda za stiskanje slike. Tukaj se bo dogajalo osrednje dogajanje.
        /// </summary>
        private void rekurzivnoDeli(Int16[,] kos, StiriskoDrevo oce)
        {
            //******************************************//
            //     Najprej preverimo ali so vse vrednosti//
            //  znotraj kosa slike enake                //
            //******************************************//

            Int16 izhodisceRazlike = 0;
            // The test compares every sample with the block's first sample, not with the block's
            // minimum or maximum. A block splits as soon as any sample differs from the first by
            // at least razlika. With razlika 0, every block larger than one sample splits.
            Boolean zadnaRazlikaPresega = false;
            for (int i = 0; i < kos.GetLength(0); i++)
            {
                for (int j = 0; j < kos.GetLength(0); j++)
                {
                    //******************************************//
                    //     Če sme prvo vrednost inicializiramo do
                    //  izhodiscne razlike do vrednosti, ki do
                    //  je izračunana v enićki            
                    //******************************************//
                    if ((i == 0) && (j == 0))
                    {
                        // The first sample becomes the reference value. For a block that stays
                        // whole, it is also the value stored in the leaf.
                        izhodisceRazlike = kos[i, j];
                    }
                    else
                    {
                        //******************************************//
                        //     Če se trenutna vrednost v bloku      //
                        //  razlikuje od izhodiscne vrednsotti za   //
                        //  več kot faktor, vemo da je več vrednosti//
                        //  v koudrantu in je potrebno deljenje     //
                        //******************************************//
                        if (Math.Abs((Int16)(izhodisceRazlike - kos[i, j])) >= razlika)
                        {
                            zadnaRazlikaPresega = true;
                            break;
                        }
                    }
                }
                if (zadnaRazlikaPresega == true)
                {
                    break;
                }
            }

            //******************************************//
            //     Če je trenutna velikost kosa slike enaka //
            //  velikosti cele slike, moramo biti pri prvem //
            //  objektu v drevesu. Ordka vrnemo v izhodišče //
            //  ker objekt že obstaj v drevesu              //
            //******************************************//
            if (kos.GetLength(0) == img.GetLength(0))
            {
                if (zadnaRazlikaPresega == false)
                {
                    // The bit string holds only the root's children, so an image within razlika
                    // still splits once, and its four quadrants keep their values.
                    zadnaRazlikaPresega = true;
                }
            }
            else
            {
                //******************************************//
                //  Ko pridemo sem, vemo da objekt v        //
                //  drevesu ne obstaja in ga je potrebno    // 
                //  ga ustvariti                            //
                //******************************************//
                StiriskoDrevo v = new StiriskoDrevo();

                //******************************************//
                //  Najprej najdemo zadnje vozl v drevesu   //
                //******************************************//
                StiriskoDrevo stariOce = oce.getZadnjeDodanoVozlisce;

                if (zadnaRazlikaPresega)
                {
                    //******************************************//
                    //  Če smo našli prvo mesto v kvadrantu da je //
                    //  string in nimata objekta v kvadrantu      //
                    //******************************************//
                    Stack<StiriskoDrevo> pridobitev = new Stack<StiriskoDrevo>();
                    // The parent is the nearest node at or above the last added node that is still
                    // inner and has a free slot.
                    StiriskoDrevo.najdiUstrezno(stariOce, pridobitev);
                    StiriskoDrevo vozlUstreznoPrvi = pridobitev.Pop();

                    //******************************************//
                    //  Vso naredimo hkrati                     //
                    //  1. Dodamo zadnje najdeno vozlišče v novo vozlišče     //
                    //  2. Naredimo očeta od vozlišča, ki smo ga ustvarili        //
                    //  3. Nastavimo zadnje dodano vozlišče            //
                    //******************************************//
                    vozlUstreznoPrvi.dodajVPrviProstiKvadrant(v);
                    v.setOce(vozlUstreznoPrvi);
                    // A block that splits becomes the new cursor, so its own four quadrants are
                    // attached under it next.
                    oce.setZadnjeDodanoVozlisce(v);

                }
                else
                {
                    //******************************************//
                    //  Najprej najdemo mesto kjer je prvi kvadr//
                    //  ki še ni bil dodeljen v stiskalnem drevesu//
                    //******************************************//

                    Stack<StiriskoDrevo> pridobitev = new Stack<StiriskoDrevo>();
                    StiriskoDrevo.najdiUstrezno(stariOce, pridobitev);
                    StiriskoDrevo vozlUstreznoPrvi = pridobitev.Pop();

                    //******************************************//
                    //  Vso naredimo hkrati                     //
                    //  1. Dodamo zadnje najdeno vozlišče v prost kvadrant      //
                    //  2. Naredimo očeta od vozlišča, ki smo ga ustvarili        //
                    //  3. Nastavimo zadnje dodano vozlišče            //
                    //  4. Spremenimo nastavljeno vrednost v vozlišču           //
                    //  5. Nastavimo elt v vozlišču                    //
                    //******************************************//

                    vozlUstreznoPrvi.dodajVPrviProstiKvadrant(v);
                    v.setOce(vozlUstreznoPrvi);
                    // The leaf still becomes the last added node. The next search then climbs from
                    // the leaf to its parent, because a leaf never counts as having room.
                    oce.setZadnjeDodanoVozlisce(v);
                    v.setNastavljenaVrednost(true);
                    v.setVrednost(izhodisceRazlike);
                }
            }
            //******************************************//
            //     Pogoj, kdaj se metoda zaključi       //
            //******************************************//
            if ((zadnaRazlikaPresega == false) || (kos.Length == 1))
            {
                return;
            }

            //******************************************//
            //     Tukaj izračunamo kvadrante v         //
            //  kosu slike iteriramo rekurzijo          //
            //******************************************//
            rekurzivnoDeli(this.izracunajPrviKvadrant(kos), oce);
            rekurzivnoDeli(this.izracunajDrugiKvadrant(kos), oce);
            rekurzivnoDeli(this.izracunajTretjiKvadrant(kos), oce);
            rekurzivnoDeli(this.izracunajCetrtiKvadrant(kos), oce);
        }

        //******************************************//
        //        Izpis v datoteko                  //
        //******************************************//

        //******************************************//
        //        Header za bitove                  //
        //******************************************//

        /// <summary>
        /// Metoda za dodajanje headerja v končnemu rezultatu
        /// </summary>
        private void dodajDimenzijeSlike()
        {
            Int16 vrednostSlike = 0;
            // Finds n with 2^n equal to the image side. For example, 512 gives 9. A side that is
            // not a power of two leaves n at 0.
            for (Int16 i = 0; i < 256; i++)
            {
                if ((Int16)Math.Pow(2, i) == img.GetLength(0))
                {
                    vrednostSlike = i;
                    break;
                }

            }

            String rezultat = "";
            // Writes n as 8 bits, least significant first, then reverses them. For example, 9
            // becomes "00001001". preberiVelikostSlike reads this field back.
            for (int i = 0; i < 8; i++)
            { // int to binary using remainder and dividend
                rezultat += (vrednostSlike % 2);
                vrednostSlike = (Int16)(vrednostSlike / 2);
            }
            char[] charArray = rezultat.ToCharArray();
            Array.Reverse(charArray);
            StiriskoDrevo.vstaviBite(new String(charArray));
        }

        private void izpisVDatoteko(String bajtniNiz)
        {
            //******************************************//
            //  Najprej poskrbimo da bomo zapisovali    //
            //  samo množico bajtov                     //
            //******************************************//
            int dopolnilniBiti = 8 - bajtniNiz.Length % 8;

            for (int i = 0; i < dopolnilniBiti; i++)
            {
                bajtniNiz += "0";
            }

            //******************************************//
            //  Kreiramo polje velikosti               //
            //  bajtinNiz.Length/8                     //
            //******************************************//
            byte[] bajti = new byte[bajtniNiz.Length / 8];

            for (int i = 0; i < bajtniNiz.Length / 8; i++)
            {
                //******************************************//
                //  Vsakič vstavimo skupino 8-bitov v polje //
                //  izračunamo za koliko moramo ta string   //
                //  zamakniti naprej v nizu                 //
                //******************************************//
                String sez = bajtniNiz.Substring(i * 8, 8);
                // Each group of 8 characters is parsed with the first character as the most
                // significant bit. preberiBajte expands bytes in the same order.
                bajti[i] = Convert.ToByte(sez, 2);

            }

            //******************************************//
            //  Zapišemo to v datoteko.                 //
            //******************************************//
            int steviloBajtov = 0;
            // The output is always written to out.bin in the current working directory, and an
            // existing file is overwritten.
            using (BinaryWriter br = new BinaryWriter(File.Open("out.bin", FileMode.Create)))
            {
                foreach (byte item in bajti)
                {
                    Console.WriteLine(steviloBajtov.ToString() + "|" + (bajti.Length-1));
                    br.Write(item);
                    steviloBajtov++;
                }
            }
        }

        //******************************************//
        //        Obratna metoda za dekompresijo    //
        //******************************************//

        /// <summary>
        /// Metoda za branje bita iz datoteke ob dekompresiji
        /// </summary>
        private void preberiBajte(String dat)
        {
            FileInfo f = new FileInfo(dat);
            Int64 velikostDatoteke = f.Length;

            // Each byte becomes 8 characters, most significant bit first and padded with leading
            // zeros. For example, 5 becomes "00000101".
            FileStream fs = new FileStream(dat, FileMode.Open, FileAccess.Read);
            byte[] databuffer = new byte[1];

            String sez = "";
            int steviloBajtov = 0;
            while (fs.Read(databuffer, 0, 1) > 0)
            {
                Console.WriteLine(steviloBajtov.ToString() + "|" + (velikostDatoteke-1));
                steviloBajtov++;
                sez += String.Concat(databuffer.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));
            }
            fs.Close();

            prebraniBajtiStisnjenegaDrevesa = sez;
        }

        /// <summary>
        /// Metodao za rekonstrukcijo drevesa
        /// </summary>
        private void zgradidrevoIzBitov(String prejetiBiti)
        {
            //******************************************//
            //   Tako kot pri dodajanju v drevo najprej //
            //   najdemo prvi ustrezen quadrant.        //
            //  Ko ga najdemo se pomaknemo v prvi       //
            //  ustezni kvadrant.                       //
            //******************************************//
            noviOce = new StiriskoDrevo();

            //******************************************//
            //   Nastavimo začetno predpostavko         //
            //******************************************//
            noviOce.setZadnjeDodanoVozlisce(noviOce);
            // steviloVrednosti counts the entries of the current group of four. vrednostBool is
            // true while the 13 bits of a leaf value are being collected. prviAktivniOce holds the
            // first inner child added in the current group.
            int steviloVrednosti = 0;
            Boolean vrednostBool = false;
            String vrednostiInt12 = "";
            Boolean prviVozl = false;
            StiriskoDrevo prviAktivniOce = null;

            //******************************************//
            //   Preskočimo vrstico prvih 8 bitov       //
            //                                          //
            //   V vrstici so bili zapisani prvi 8 bitov//
            //   od naše množice. V teh 8 bitih so bile //
            //   zapisane dimenize slike. Slike ki jo   //
            //   je bilo potrebno stisniti.             //
            //******************************************//

            for (int i = 8; i < prejetiBiti.Length; i++)
            {
                //******************************************//
                // Bit - 1 je vozlišče v drevesi            //
                // kateremu še ni bila dodeljena vrednost   //
                //******************************************//

                if (prejetiBiti[i] == '1' && vrednostBool == false)
                {
                    //******************************************//
                    // Najprej ustvarimo prazno vozlišče in     //
                    // bomo kasneje ulomljili v očka            //
                    // zadnje dodano vozlišče                   //
                    //******************************************//
                    StiriskoDrevo vozlUlomi = new StiriskoDrevo();
                    StiriskoDrevo stariOce = noviOce.getZadnjeDodanoVozlisce;

                    stariOce.dodajVPrviProstiKvadrant(vozlUlomi);
                    vozlUlomi.setOce(stariOce);

                    // Only the first inner child of a group is remembered. In pre-order, that
                    // child's group comes next in the string.
                    if (prviVozl == false)
                    {
                        prviVozl = true;
                        prviAktivniOce = vozlUlomi;
                    }
                    steviloVrednosti++;
                }
                //******************************************//
                //  Če je bila vrednost že nastavljena,     //
                //  dodaj bit v trenutno binarno vrednost   //
                //******************************************//
                else if (vrednostBool == true)
                {
                    vrednostiInt12 += prejetiBiti[i];
                    //******************************************//
                    //  Ko dosežemo 13 bitov, ga pretvorimo iz  //
                    // binarne v decimalno vrednost             //
                    //******************************************//
                    if (vrednostiInt12.Length == 13)
                    {
                        steviloVrednosti++;

                        int vred = pretvoriBinVDec(vrednostiInt12);

                        StiriskoDrevo ustVozl = new StiriskoDrevo();
                        ustVozl.setNastavljenaVrednost(true);
                        ustVozl.setVrednost((Int16)vred);
                        StiriskoDrevo stariOce = noviOce.getZadnjeDodanoVozlisce;

                        stariOce.dodajVPrviProstiKvadrant(ustVozl);
                        ustVozl.setOce(stariOce);

                        vrednostBool = false;
                        vrednostiInt12 = "";
                    }
                }
                //******************************************//
                //  Če bit v drevesu še ni bil zapisan in    //
                //  je bil prebran bit 0, postavi indikator  //
                //  da je bila vrednost nastavljena na true  //
                //******************************************//
                else if (prejetiBiti[i] == '0' && vrednostBool == false)
                {
                    vrednostBool = true;
                }


                //******************************************//
                //  Ko dosežemo 4 vrednosti (četvorico) je  //
                //  le te potrebno zapisati v naše drevo.   //
                //******************************************//
                if (steviloVrednosti == 4)
                {
                    //******************************************//
                    //  Če smo šli s prvim objektom v         //
                    //  če smo se pomaknili je kje notri      //
                    //  najprej pomaknemo zadnje dodano       //
                    //  vozlišče na vozlišče ki smo ga prej   //
                    //  shranili v metodi če smo začeli       //
                    //  z prvim objektom.                     //
                    //  Drugače poiščemo prvo vozl spodaj     //
                    //  kjer se še lahko dodajo vozli         //
                    //******************************************//
                    if (prviVozl == true)
                    {
                        noviOce.setZadnjeDodanoVozlisce(prviAktivniOce);
                        prviVozl = false;
                    }
                    else
                    {
                        StiriskoDrevo stariOce = noviOce.getZadnjeDodanoVozlisce;
                        Stack<StiriskoDrevo> pridobitev = new Stack<StiriskoDrevo>();
                        // With no inner child in this group, the next group belongs higher up. The
                        // search climbs to the next inner node that still has an empty slot.
                        StiriskoDrevo.najdiUstreznoRekonstrukcija(stariOce, pridobitev);
                        StiriskoDrevo ustreznoVozlisce = pridobitev.Pop();
                        noviOce.setZadnjeDodanoVozlisce(ustreznoVozlisce);
                    }

                    steviloVrednosti = 0;
                }
            }
        }

        /// <summary>
        /// Reverses pretvoriVBinarno. Bits 1 to 12 are the magnitude, with the rightmost bit worth
        /// 1, and bit 0 is the sign. For example, "1000000000101" gives -5.
        /// </summary>
        private int pretvoriBinVDec(String binarnoStevilo)
        {
            int vrednost = 0;
            int stevec = 0;
            for (int i = binarnoStevilo.Length - 1; i >= 1; i--)
            {
                if (binarnoStevilo[i] == '1')
                {
                    vrednost += (int)Math.Pow(2, stevec);
                }
                stevec++;
            }
            // A sign bit with a zero magnitude gives 0, because 0 - 0 is 0.
            if (binarnoStevilo[0] == '1')
            {
                vrednost = 0 - vrednost;
            }
            return vrednost;
        }


        //******************************************//
        //  Metoda za rekonstrukcije indeksov slike //
        //  iz prebranega drevesa                   //
        //******************************************//
        Boolean prvaVrednost = true;

        /// <summary>
        /// Metoda za zgraditev slike iz prebranega drevesa
        /// </summary>
        private void zgradiSlikoIzDrevesa(StiriskoDrevo koren, int delilniElementX, int delilniElementY, int kvadrant, int dimenzije)
        {

            // Each inner node is given the centre of its block, meaning the point where its four
            // quadrants meet. dimenzije is the side length of that block.
            int novX = 0;
            int novY = 0;

            //******************************************//
            //  Najprej preberemo vsa vozlišča v drevesu//
            //  in za vsako vozlišče v drevesu izračunamo// 
            //  vrednost                                //
            //******************************************//
            if ((koren.getPrviKvadrant == null) &&
                (koren.getDrugiKvadrant == null) &&
                (koren.getTretjiKvadrant == null) &&
                (koren.getCetrtiKvadrant == null))
            {
                // A node without children is a leaf. It fills the side-by-side block in its
                // quadrant of the parent centre (delilniElementX, delilniElementY), where the side
                // is dimenzije.
                zgradiSlikoIzDrevesaHelper(delilniElementX, delilniElementY, kvadrant, dimenzije, koren);
                return;
            }

            //******************************************//
            //  Ko iteriramo s prvim vozliščem ga preskočimo//
            //  ker je le predpostavka                  //
            //******************************************//
            if (prvaVrednost == true)
            {
                // Root of a 512 image: the centre is (256, 256) and each child has side 256.
                novX = dimenzije / 2;
                novY = dimenzije / 2;

                prvaVrednost = false;
            }
            else
            {
                // A child's centre lies half of its own side away from the parent centre, in the
                // direction of its quadrant. For example, with parent centre (256, 256) and side
                // 256, quadrant 1 gives (128, 128) and quadrant 4 gives (384, 384).
                int odmik = dimenzije / 2;
                //******************************************//
                //  Nato z vsako postopno rekurzijo vemo    //
                //  v katerem kvadrantu se je začela        //
                //******************************************//
                if (kvadrant == 1)
                {
                    // Quadrants use the same numbering as the encoder: 1 is low in both indices, 2
                    // is low in the first index and high in the second, 3 is high in the first and
                    // low in the second, and 4 is high in both.
                    novX = delilniElementX - odmik;
                    novY = delilniElementY - odmik;
                }
                else if (kvadrant == 2)
                {
                    novX = delilniElementX - odmik;
                    novY = delilniElementY + odmik;
                }
                else if (kvadrant == 3)
                {
                    novX = delilniElementX + odmik;
                    novY = delilniElementY - odmik;
                }
                else
                {
                    novX = delilniElementX + odmik;
                    novY = delilniElementY + odmik;
                }
            }


            //******************************************//
            //  Ko izračunamo prvi kvadrant delilnega   //
            //  elementa                                //
            //******************************************//
            zgradiSlikoIzDrevesa(koren.getPrviKvadrant, novX, novY, 1, dimenzije / 2);

            //******************************************//
            //  Ko izračunamo drugi kvadrant delilnega  //
            //  elementa                                //
            //******************************************//
            zgradiSlikoIzDrevesa(koren.getDrugiKvadrant, novX, novY, 2, dimenzije / 2);

            //******************************************//
            //  Ko izračunamo tretji kvadrant delilnega //
            //  elementa                                //
            //******************************************//
            zgradiSlikoIzDrevesa(koren.getTretjiKvadrant, novX, novY, 3, dimenzije / 2);

            //******************************************//
            //  Ko izračunamo četrti kvadrant delilnega //
            //  elementa                                //
            //******************************************//
            zgradiSlikoIzDrevesa(koren.getCetrtiKvadrant, novX, novY, 4, dimenzije / 2);
        }

        /// <summary>
        /// Metoda ki v sliki izvede spremembe glede na vozlišča
        /// v drevesu
        /// </summary>
        private void zgradiSlikoIzDrevesaHelper(int delilniX, int delilniY, int kvadrant, int velikost, StiriskoDrevo vozl)
        {
            //******************************************//
            //  V tej metodi pa zapišemo elt na tocno   //
            //  pravili poziciji v sliko                //
            //******************************************//
            if (kvadrant == 1)
            {
                // Quadrant 1 fills rows [x-s, x) and columns [y-s, y), where (x, y) is the parent
                // centre and s is the block side.
                int mejaX = delilniX - velikost;
                int mejaY = delilniY - velikost;

                for (int i = mejaX; i < delilniX; i++)
                {
                    for (int j = mejaY; j < delilniY; j++)
                    {
                        img[i, j] = vozl.getVrednost;
                    }
                }
                return;
            }
            else if (kvadrant == 2)
            {
                // Quadrant 2 fills rows [x-s, x) and columns [y, y+s).
                int mejaX = delilniX - velikost;
                int mejaY = delilniY + velikost;

                for (int i = mejaX; i < delilniX; i++)
                {
                    for (int j = delilniY; j < mejaY; j++)
                    {
                        img[i, j] = vozl.getVrednost;
                    }
                }
                return;
            }
            else if (kvadrant == 3)
            {
                // Quadrant 3 fills rows [x, x+s) and columns [y-s, y).
                int mejaX = delilniX + velikost;
                int mejaY = delilniY - velikost;

                for (int i = delilniX; i < mejaX; i++)
                {
                    for (int j = mejaY; j < delilniY; j++)
                    {
                        img[i, j] = vozl.getVrednost;
                    }
                }
                return;
            }
            else
            {
                // Quadrant 4 fills rows [x, x+s) and columns [y, y+s).
                int mejaX = delilniX + velikost;
                int mejaY = delilniY + velikost;

                for (int i = delilniX; i < mejaX; i++)
                {
                    for (int j = delilniY; j < mejaY; j++)
                    {
                        img[i, j] = vozl.getVrednost;
                    }
                }
            }
        }

        //******************************************//
        //  Metoda izpisa in beranja slike slike    //
        //******************************************//

        /// <summary>
        /// Zapisovanje slike v datoteko ob dekompresiji
        /// </summary>
        private void zapisiSliko()
        {
            // Writes to out.img in the working directory, using the same row-first order and
            // little-endian 16-bit samples that BtnOdpriIMG_Click reads.
            using (BinaryWriter br = new BinaryWriter(File.Open("out.img", FileMode.Create)))
            {
                for (int i = 0; i < img.GetLength(0); i++)
                {
                    for (int j = 0; j < img.GetLength(0); j++)
                    {
                        br.Write(img[i, j]);
                    }
                }
            }
        }

        /// <summary>
        /// Preberemo prebrano kompresirano drevo in
        /// iz prvih 8-bitov preberemo dimenzije slike
        /// in ustvarimo Int16 matriko velikos res te slike
        /// </summary>
        private Int16 preberiVelikostSlike(String vhodniBiti)
        {

            int steviloVrednosti = 0;
            int stevec = 0;
            // Reads bits 1 to 7 as an unsigned exponent n, with the rightmost bit worth 1, and
            // returns 2^n. For example, "00001001" gives 9, which returns 512. Bit 0 is not
            // included in the exponent.
            for (int i = vhodniBiti.Length - 1; i >= 1; i--)
            {
                if (vhodniBiti[i] == '1')
                {
                    steviloVrednosti += (int)Math.Pow(2, stevec);
                }
                stevec++;
            }

            return (Int16)Math.Pow(2, steviloVrednosti);
        }

        /// <summary>
        /// Metoda ki poskrbi da se kliče dekompresija ob kliku na gumb btnDekompresija
        /// </summary>
        private void BtnDekompresija_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "BIN datoteka (*.bin)|*.bin|All files (*.*)|*.*";
            if (ofd.ShowDialog() == true)
            {
                //******************************************//
                //  To bomo potrebovali v GUI za stiskanje  //
                //******************************************//

                lblDekomp.Content = ofd.FileName;

                // Clears the shown picture and any tree left from an earlier decompression before
                // reading.
                this.imgSlika.Source = null;
                this.noviOce = null;

                Console.WriteLine("Berem datoteko ...");

                this.preberiBajte(ofd.FileName);

                Console.WriteLine("Gradim drevo ...");

                // The tree must be rebuilt before img is replaced, since the rebuild reads only
                // the bit string.
                this.zgradidrevoIzBitov(this.prebraniBajtiStisnjenegaDrevesa);

                this.img = null;

                // The image is square, and its side comes from the 8-bit header.
                this.img = new Int16[this.preberiVelikostSlike(prebraniBajtiStisnjenegaDrevesa.Substring(0, 8)), this.preberiVelikostSlike(prebraniBajtiStisnjenegaDrevesa.Substring(0, 8))];

                Console.WriteLine("Finalizacija ...");

                // Starting from the root, with quadrant 0 and the full side, fills every sample of
                // img from the leaves.
                this.zgradiSlikoIzDrevesa(noviOce, 0, 0, 0, this.img.GetLength(0));

                // The decoded samples are saved before they are drawn.
                this.zapisiSliko();

                Bitmap b = new Bitmap(this.preberiVelikostSlike(prebraniBajtiStisnjenegaDrevesa.Substring(0, 8)), this.preberiVelikostSlike(prebraniBajtiStisnjenegaDrevesa.Substring(0, 8)));

                for (int i = 0; i < this.preberiVelikostSlike(prebraniBajtiStisnjenegaDrevesa.Substring(0, 8)); i++)
                {
                    for (int j = 0; j < this.preberiVelikostSlike(prebraniBajtiStisnjenegaDrevesa.Substring(0, 8)); j++)
                    {
                        // The same -2048..2047 to 0..255 palette mapping as when an image is
                        // loaded. The palette must therefore be loaded first, which the button's
                        // disabled state ensures.
                        double a = Convert.ToDouble(this.img[i, j] + 2048) / 4095.0 * 255;
                        b.SetPixel(i, j, System.Drawing.Color.FromArgb(barvnaPaleta[(int)a, 0], barvnaPaleta[(int)a, 1], barvnaPaleta[(int)a, 2]));
                    }
                }
                imgSlika.Source = bitmapToImage(b);
                b.Dispose();
                btnStisniIMG.IsEnabled = true;
            }
        }
    }

}
