using System;
using System.Collections.Generic;
using System.Linq;

namespace naloga_01
{
    /// <summary>
    /// Node of the quadtree used both to compress and to rebuild an image. An inner node has
    /// nastavljenaVrednost false and four children, filled in order 1 to 4. A leaf has
    /// nastavljenaVrednost true and holds one sample value for its whole block. The same tree shape
    /// and child order are written to and read from the bit string.
    /// </summary>
    class StiriskoDrevo
    {
        //******************************************//
        //        Starševsko vozlišče v drevesu     //
        //******************************************//
        StiriskoDrevo oce;

        //******************************************//
        //        Vrednost elt vozlisca             //
        //******************************************//
        short vrednost;

        //******************************************//
        //        Zadnje vozlisce ki je bilo        //
        //        dodano v drevo                    //
        //******************************************//
        StiriskoDrevo zadnjeDodanoVozlisce;

        //******************************************//
        //        4 Kvadranti v drevesu             //
        //******************************************//
        StiriskoDrevo pKvadrant;
        StiriskoDrevo dKvadrant;
        StiriskoDrevo tKvadrant;
        StiriskoDrevo cKvadrant;

        //******************************************//
        //        Ali je elt v vozlišču nastavljen? //
        //******************************************//
        bool nastavljenaVrednost;

        //******************************************//
        //        Končen rezultat v binarni obliki  //
        //******************************************//
        public static string rez;

        /// <summary>
        /// Konstrujktor razreda StiriskoDrevo()
        /// </summary>
        public StiriskoDrevo()
        {
            // A new node starts as an empty inner node with no parent, so code that fills a tree
            // can tell it apart from a leaf only through nastavljenaVrednost.
            this.oce = null;
            this.vrednost = 0;
            this.nastavljenaVrednost = false;
            this.zadnjeDodanoVozlisce = null;
            this.pKvadrant = null;
            this.dKvadrant = null;
            this.tKvadrant = null;
            this.cKvadrant = null;

        }

        //******************************************//
        //        Značilne metode za statič. razred //
        //******************************************//
        public static void setRezultat(String niz)
        {
            // Appends to the shared static result. Callers must clear rez before each new
            // compression, or output from earlier runs stays in front of the new bits.
            rez += niz;
        }

        /// <summary>
        /// Metoda nam omogoča dodajanje Header v niz ki ga nato izpišemo v datoteko
        /// </summary>
        public static void vstaviBite(String nizBitov)
        {
            // Prepends, so a header added after the tree bits still lands at the start. For
            // example, header "00001001" in front of tree bits "0..." gives "000010010...".
            rez = nizBitov + rez;
        }

        //******************************************//
        //        Značilne metode za Class          //
        //******************************************//

        /// <summary>
        /// Metoda za nastavljanje global. spremenljivke v razredu
        /// </summary>
        public void setNastavljenaVrednost(Boolean val)
        {
            this.nastavljenaVrednost = val;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljeno vrednost global. spremenljivke v razredu
        /// </summary>
        public Boolean getNastavljenaVrednost
        {
            get { return nastavljenaVrednost; }
        }

        /// <summary>
        /// Metoda za nastavljena vrednosti starševskega vozlisča v drevesu
        /// </summary>
        public void setOce(StiriskoDrevo oce)
        {
            this.oce = oce;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljeno vrednost starševskega vozlisča v drevesu
        /// </summary>
        public StiriskoDrevo getOce
        {
            get { return oce; }
        }
        /// <summary>
        /// Metoda za nastavljena vrednosti elt.v vozlisču drevesa
        /// </summary>
        public void setVrednost(Int16 vrednost)
        {
            this.vrednost = vrednost;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljeno vrednost elt.v vozlisču drevesa
        /// </summary>
        public Int16 getVrednost
        {
            get { return vrednost; }
        }

        /// <summary>
        /// Metoda za nastavljena vrednosti zadnjega dodanega vozlisča v drevesu
        /// </summary>
        public void setZadnjeDodanoVozlisce(StiriskoDrevo zadnjeDodanoVozlisce)
        {
            this.zadnjeDodanoVozlisce = zadnjeDodanoVozlisce;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljeno vrednost zadnjega dodanega vozlisča v drevesu
        /// </summary>
        public StiriskoDrevo getZadnjeDodanoVozlisce
        {
            get { return zadnjeDodanoVozlisce; }
        }

        /// <summary>
        /// Metoda za nastavljena dodeljene kvadernta vozlišču v drevesu
        /// </summary>
        public void setPrviKvadrant(StiriskoDrevo pKvadrant)
        {
            this.pKvadrant = pKvadrant;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljen kvadrant vozlišču v drevesu
        /// </summary>
        public StiriskoDrevo getPrviKvadrant
        {
            get { return pKvadrant; }
        }

        /// <summary>
        /// Metoda za nastavljena dodeljene kvadernta vozlišču v drevesu
        /// </summary>
        public void setDrugiKvadrant(StiriskoDrevo dKvadrant)
        {
            this.dKvadrant = dKvadrant;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljen kvadrant vozlišču v drevesu
        /// </summary>
        public StiriskoDrevo getDrugiKvadrant
        {
            get { return dKvadrant; }
        }

        /// <summary>
        /// Metoda za nastavljena dodeljene kvadernta vozlišču v drevesu
        /// </summary>
        public void setTretjiKvadrant(StiriskoDrevo tKvadrant)
        {
            this.tKvadrant = tKvadrant;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljen kvadrant vozlišču v drevesu
        /// </summary>
        public StiriskoDrevo getTretjiKvadrant
        {
            get { return tKvadrant; }
        }

        /// <summary>
        /// Metoda za nastavljena dodeljene kvadernta vozlišču v drevesu
        /// </summary>
        public void setCetrtiKvadrant(StiriskoDrevo cKvadrant)
        {
            this.cKvadrant = cKvadrant;
        }

        /// <summary>
        /// Metoda pridobi trenutno nastavljen kvadrant vozlišču v drevesu
        /// </summary>
        public StiriskoDrevo getCetrtiKvadrant
        {
            get { return cKvadrant; }
        }

        /// <summary>
        /// Privzeta metoda v klasu   
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }

        //******************************************//
        //        Pomozne metode za drevo           //
        //******************************************//

        /// <summary>
        /// Metoda za dodajanje vozlišča v prvi kvadrant ki ni zasedn v drevesu
        /// </summary>
        public void dodajVPrviProstiKvadrant(StiriskoDrevo vozl)
        { 
            // Fills the lowest free slot, so children must be added in quadrant order 1, 2, 3, 4.
            // When all four slots are taken, the node passed in is not attached anywhere.
            if (this.getPrviKvadrant == null)
            {
                this.setPrviKvadrant(vozl);
            }
            else if (this.getDrugiKvadrant== null)
            {
                this.setDrugiKvadrant(vozl);
            }
            else if (this.getTretjiKvadrant == null)
            {
                this.setTretjiKvadrant(vozl);
            }
            else if(this.getCetrtiKvadrant == null)
            {
                this.setCetrtiKvadrant(vozl);
            }
        }

        /// <summary>
        /// Metoda za preverjanje ali je kvadrant v vozlišču zaseden
        /// </summary>
        public static Boolean ustreznoPomozna(StiriskoDrevo vozl)
        {
            // True only for an inner node that still has a free child slot. Leaves are never
            // chosen, even though their slots are always null.
            if (vozl.getNastavljenaVrednost == false)
            {
                if (vozl.getPrviKvadrant == null || vozl.getDrugiKvadrant == null || vozl.getTretjiKvadrant == null || vozl.getCetrtiKvadrant == null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rekurzivna metoda ki stalno išče prvo vozlišče kjer je kateri izmed kvadrantkv prost.
        /// </summary>
        public static void najdiUstrezno(StiriskoDrevo vozl, Stack<StiriskoDrevo> pridobi)
        {
            // Climbs the parent chain from the last added node until it finds an inner node with
            // room. With the depth-first recursion, this is the parent the next block belongs to.
            // The stack never holds more than the one node found.
            if (ustreznoPomozna(vozl) == false)
            {
                najdiUstrezno(vozl.oce, pridobi);
            }
            else 
            {
                pridobi.Push(vozl);
            }
        }

        /// <summary>
        /// Moves the decoding cursor after a group of four entries. It climbs to an inner node that
        /// has at least one inner child, then picks that node's first inner child that still has a
        /// free slot. If no such child exists, it tries again from the parent. At the root it
        /// pushes null.
        /// </summary>
        public static void najdiUstreznoRekonstrukcija(StiriskoDrevo vozl, Stack<StiriskoDrevo> pridobi)
        {
            if (ustreznoPomoznaRekonstrukcija(vozl) == false)
            {
                if (vozl.getOce == null)
                {
                    pridobi.Push(null);
                }
                else
                {
                    najdiUstreznoRekonstrukcija(vozl.oce, pridobi);
                }
            }
            else
            {
                StiriskoDrevo rez = najdiNaslednjeHelperRekonstrukcija(vozl);

                if (rez == null)
                {
                    if (vozl.getOce == null)
                    {
                        pridobi.Push(rez);
                    }
                    else
                    {
                        najdiUstreznoRekonstrukcija(vozl.getOce, pridobi);
                    }
                }
                else
                {
                    pridobi.Push(rez);
                }
            }
        }

        /// <summary>
        /// Checks children in order 1 to 4, matching the pre-order in which their own groups appear
        /// in the bit string. It reads all four children, so the node must already have four
        /// non-null children.
        /// </summary>
        private static StiriskoDrevo najdiNaslednjeHelperRekonstrukcija(StiriskoDrevo vozl)
        {

            for(int i = 0; i < 4; i++)
            {
                if(i == 0)
                {
                    if(vozl.getPrviKvadrant.getNastavljenaVrednost == false && (vozl.getPrviKvadrant.getPrviKvadrant == null || vozl.getPrviKvadrant.getDrugiKvadrant == null || vozl.getPrviKvadrant.getTretjiKvadrant == null || vozl.getPrviKvadrant.getCetrtiKvadrant == null))
                    {
                        return vozl.getPrviKvadrant;
                    }
                }
                else if (i == 1)
                {
                    if (vozl.getDrugiKvadrant.getNastavljenaVrednost == false && (vozl.getDrugiKvadrant.getPrviKvadrant == null || vozl.getDrugiKvadrant.getDrugiKvadrant == null || vozl.getDrugiKvadrant.getTretjiKvadrant == null || vozl.getDrugiKvadrant.getCetrtiKvadrant == null))
                    {
                        return vozl.getDrugiKvadrant;
                    }
                }
                else if (i == 2)
                {
                    if (vozl.getTretjiKvadrant.getNastavljenaVrednost == false && (vozl.getTretjiKvadrant.getPrviKvadrant == null || vozl.getTretjiKvadrant.getDrugiKvadrant == null || vozl.getTretjiKvadrant.getTretjiKvadrant == null || vozl.getTretjiKvadrant.getCetrtiKvadrant == null))
                    {
                        return vozl.getTretjiKvadrant;
                    }
                }
                else if (i == 3)
                {
                    if (vozl.getCetrtiKvadrant.getNastavljenaVrednost == false && (vozl.getCetrtiKvadrant.getPrviKvadrant == null || vozl.getCetrtiKvadrant.getDrugiKvadrant == null || vozl.getCetrtiKvadrant.getTretjiKvadrant == null || vozl.getCetrtiKvadrant.getCetrtiKvadrant == null))
                    {
                        return vozl.getCetrtiKvadrant;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Like ustreznoPomozna, but it asks whether any child is an inner node, not whether a slot
        /// is free. All four children must be present, or the member access on a null child throws.
        /// </summary>
        public static Boolean ustreznoPomoznaRekonstrukcija(StiriskoDrevo vozl)
        {
            if (vozl.getNastavljenaVrednost == false)
            {
                if ((vozl.getPrviKvadrant.getNastavljenaVrednost == false) || (vozl.getDrugiKvadrant.getNastavljenaVrednost == false) || (vozl.getTretjiKvadrant.getNastavljenaVrednost == false) || (vozl.getCetrtiKvadrant.getNastavljenaVrednost == false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pretvorba vrednosti iz dec v bin
        /// </summary>
        private static String pretvoriVBinarno(Int16 stev)
        {
            // Encodes as 13 bits in sign-magnitude form: a sign bit, then a 12-bit magnitude with
            // the most significant bit first. For example, -5 gives "1000000000101" and 7 gives
            // "0000000000111". Only the low 12 bits of the magnitude are kept.
            Boolean negativniBit = false;
            if (stev < 0)
            {
                negativniBit = true;
                stev = Math.Abs(stev);
            }
            String bin = "";
            // Collects the remainders least significant bit first. The reverse below puts the most
            // significant bit first, which is the order pretvoriBinVDec reads.
            for (int i = 0; i < 12; i++)
            {
                bin += (stev % 2);
                stev /= 2;
            }
            char[] charArray = bin.ToCharArray();
            Array.Reverse(charArray);
            String b = new String(charArray);

            // The sign bit goes in front of the magnitude. Zero is always written with sign 0.
            if (negativniBit == true)
            {
                b = "1" + b;
            }
            else
            {
                b = "0" + b;
            }
            return b;
        }

        /// <summary>
        /// Rekurzivna metoda ki gre po drevesu in v string spravlja končen rezultat
        /// </summary>
        public static void binarizacijaDrevesa(StiriskoDrevo vozl)
        {
            // Each inner node writes one entry per child in order 1 to 4. An inner child is
            // written as "1". A leaf child is written as "0" followed by its 13-bit value. For
            // example, children (leaf 3, inner, leaf 0, leaf -1) give "0"+"0000000000011", "1",
            // "0"+"0000000000000", "0"+"1000000000001".
            if(vozl.getNastavljenaVrednost == false)
            {
                String niz = "";
                if (vozl.pKvadrant.getNastavljenaVrednost == false)
                {
                    niz += "1";
                }
                else
                {
                    niz += "0";
                    niz += pretvoriVBinarno(vozl.pKvadrant.getVrednost);
                }
                if (vozl.dKvadrant.getNastavljenaVrednost == false)
                {
                    niz += "1";
                }
                else
                {
                    niz += "0";
                    niz += pretvoriVBinarno(vozl.dKvadrant.getVrednost);
                }
                if (vozl.tKvadrant.getNastavljenaVrednost == false)
                {
                    niz += "1";
                }
                else
                {
                    niz += "0";
                    niz += pretvoriVBinarno(vozl.tKvadrant.getVrednost);
                }
                if (vozl.cKvadrant.getNastavljenaVrednost == false)
                {
                    niz += "1";
                }
                else
                {
                    niz += "0";
                    niz += pretvoriVBinarno(vozl.cKvadrant.getVrednost);
                }
                setRezultat(niz);
            }
            // A node without children ends the walk. Leaves reach this point, since only inner
            // nodes write an entry group above.
            if(vozl.pKvadrant == null && vozl.dKvadrant == null && vozl.tKvadrant == null && vozl.cKvadrant == null)
            {
                return;
            }

            // Pre-order recursion: a node's group is followed by the groups of its inner
            // children's subtrees, in quadrant order. The decoder relies on this order to place
            // each group.
            binarizacijaDrevesa(vozl.pKvadrant);
            binarizacijaDrevesa(vozl.dKvadrant);
            binarizacijaDrevesa(vozl.tKvadrant);
            binarizacijaDrevesa(vozl.cKvadrant);
            
        }
    }
}
