/*
 * Tests build quadtrees the way compression and decompression do, then check the produced bit
 * string and the traversal. The compression test adds nodes through dodaj, which relies on the
 * root remembering its last added node, and then reads the static rez. The reconstruction test
 * attaches children directly and checks what najdiUstreznoRekonstrukcija leaves on top of the
 * stack.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace naloga_01
{
    /// <summary>
    /// Testi za StiriskoDrevo, tako kot ga uporablja MainWindow pri stiskanju in dekompresiji
    /// </summary>
    public class StiriskoDrevoTests
    {
        /// <summary>
        /// Doda vozlišče tako kot rekurzivnoDeli: pod vozlišče ki ga najdiUstrezno najde od zadnje dodanega
        /// </summary>
        private static void dodaj(StiriskoDrevo koren, Boolean list, Int16 vrednost)
        {
            StiriskoDrevo v = new StiriskoDrevo();
            Stack<StiriskoDrevo> pridobitev = new Stack<StiriskoDrevo>();
            // The search starts from the last added node, and the top of the stack is the node
            // that receives v.
            StiriskoDrevo.najdiUstrezno(koren.getZadnjeDodanoVozlisce, pridobitev);
            StiriskoDrevo vozlUstreznoPrvi = pridobitev.Pop();
            vozlUstreznoPrvi.dodajVPrviProstiKvadrant(v);
            v.setOce(vozlUstreznoPrvi);
            // Recording v lets the next call continue from it, so an inner node's children must be
            // added right after it.
            koren.setZadnjeDodanoVozlisce(v);
            if (list)
            {
                v.setNastavljenaVrednost(true);
                v.setVrednost(vrednost);
            }
        }

        /// <summary>
        /// Doda vozlišče tako kot zgradidrevoIzBitov: v prvi prost kvadrant trenutnega vozlišča
        /// </summary>
        private static StiriskoDrevo dodajRekonstrukcija(StiriskoDrevo trenutno, Boolean list)
        {
            StiriskoDrevo v = new StiriskoDrevo();
            // Only leaves are marked as having a value, and inner nodes stay unmarked.
            v.setNastavljenaVrednost(list);
            trenutno.dodajVPrviProstiKvadrant(v);
            v.setOce(trenutno);
            return v;
        }

        [Fact]
        public void stiskanjeZapiseGlavoInSkupinePoVrsti()
        {
            // Koren: (notranje vozlišče, 7, -2048, 0), notranje vozlišče: (1, 2047, -1, 3)
            StiriskoDrevo.rez = "";
            StiriskoDrevo oce = new StiriskoDrevo();
            // Pointing the root at itself makes the first dodaj place its node under the root.
            oce.setZadnjeDodanoVozlisce(oce);
            dodaj(oce, false, 0);
            foreach (Int16 vrednost in new Int16[] { 1, 2047, -1, 3 })
            {
                dodaj(oce, true, vrednost);
            }
            // These come after the inner node's four children, so they fill the root's remaining
            // three quadrants.
            foreach (Int16 vrednost in new Int16[] { 7, -2048, 0 })
            {
                dodaj(oce, true, vrednost);
            }

            StiriskoDrevo.binarizacijaDrevesa(oce);
            // The expected string starts with this header, so vstaviBite puts it ahead of the tree
            // bits.
            StiriskoDrevo.vstaviBite("00001001");

            // Root quadrants come before the inner node's children. A 1 marks an inner node, and a
            // 0 marks a leaf followed by a sign bit and a 12-bit magnitude, so -1 becomes 1 then
            // 000000000001.
            String pricakovano = "00001001"
                + "1" + "0" + "0000000000111" + "0" + "1100000000000" + "0" + "0000000000000"
                + "0" + "0000000000001" + "0" + "0011111111111" + "0" + "1000000000001" + "0" + "0000000000011";
            Assert.Equal(pricakovano, StiriskoDrevo.rez);
        }

        [Fact]
        public void rekonstrukcijaPoisceNaslednjeNeprebranoVozlisce()
        {
            // Koren: (A, list, B, list), A: (C, list, list, list), C in B: štirje listi
            StiriskoDrevo koren = new StiriskoDrevo();
            StiriskoDrevo a = dodajRekonstrukcija(koren, false);
            dodajRekonstrukcija(koren, true);
            StiriskoDrevo b = dodajRekonstrukcija(koren, false);
            dodajRekonstrukcija(koren, true);

            StiriskoDrevo c = dodajRekonstrukcija(a, false);
            for (int i = 0; i < 3; i++)
            {
                dodajRekonstrukcija(a, true);
            }
            for (int i = 0; i < 4; i++)
            {
                dodajRekonstrukcija(c, true);
            }

            Stack<StiriskoDrevo> pridobitev = new Stack<StiriskoDrevo>();
            // With C full, the test expects B, the next inner node still to fill, on top.
            StiriskoDrevo.najdiUstreznoRekonstrukcija(c, pridobitev);
            Assert.Same(b, pridobitev.Pop());

            for (int i = 0; i < 4; i++)
            {
                dodajRekonstrukcija(b, true);
            }
            StiriskoDrevo.najdiUstreznoRekonstrukcija(b, pridobitev);
            // Once B is full too, no node is left and null is pushed.
            Assert.Null(pridobitev.Pop());

            // Koren s štirimi listi (enobarvna slika): za njim ni več skupin
            StiriskoDrevo samiListi = new StiriskoDrevo();
            for (int i = 0; i < 4; i++)
            {
                dodajRekonstrukcija(samiListi, true);
            }
            StiriskoDrevo.najdiUstreznoRekonstrukcija(samiListi, pridobitev);
            Assert.Null(pridobitev.Pop());
        }
    }
}
