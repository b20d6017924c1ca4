/*
 * Holds one row of balance figures as strings and orders such rows for sorting. Equals matches
 * rows on bs2 and ap only, and the comparer ranks rows by ap, then puts "(ИТОГО)" rows last, then
 * orders by the numeric value of the first five characters of bs2. Null, mixed-type or unparsable
 * input compares as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CnvSolsavanXml
{
  class f101Line
  {
    #region Переменные уровня класса
    public string bs2;
    public string ap;
    public string r_in_r;
    public string t_d_r;
    public string t_k_r;
    public string r_out_r;

    public string r_in_v;
    public string t_d_v;
    public string t_k_v;
    public string r_out_v;

    public string r_in_i;
    public string t_d_i;
    public string t_k_i;
    public string r_out_i;
    #endregion

    #region Конструкторы класса
    public f101Line()
    {
      bs2 = "";
      ap = "";
      // Amount fields start as "0" so unfilled figures read as zero, while bs2 and ap start empty.
      r_in_r = "0";
      t_d_r = "0";
      t_k_r = "0";
      r_out_r = "0";
      r_in_v = "0";
      t_d_v = "0";
      t_k_v = "0";
      r_out_v = "0";
      r_in_i = "0";
      t_d_i = "0";
      t_k_i = "0";
      r_out_i = "0";
    }
    #endregion

    #region Переопределяемые методы
    public override bool Equals(object obj)
    {
      // Проверка на равенство null и равенство типов.
      if (obj == null || this.GetType() != obj.GetType())
      {
        return false;
      }

      // Приведение.
      f101Line p = (f101Line)obj;

      // Сравниваем только по баансовому счету и аналитике
      if ((bs2 == p.bs2) && (ap == p.ap)) return true;
      else return false;
    }

    public override int GetHashCode()
    {
      // Hashing bs2 alone stays consistent with Equals, because rows that are equal share bs2.
      return bs2.GetHashCode();
    }
    #endregion
  }

  public class f101LineComparer : System.Collections.IComparer
  {
    #region Методы класса System.Collections.IComparer
    public int Compare(object x, object y)
    {
      if (x == null || y == null || x.GetType() != y.GetType())
      {
        // Null or differently typed arguments rank as equal instead of throwing.
        return 0;
      }
      f101Line p1 = (f101Line)x;
      f101Line p2 = (f101Line)y;
      try
      {
        // When ap values differ, x goes first only if its ap is "А"; otherwise x goes after y.
        if (p1.ap == p2.ap)
        {
          // Равенство по счету второго порядка
          if (p1.bs2.Substring(0, 5) == p2.bs2.Substring(0, 5))
            return 0;
          // Look ahead для сортировки итогов - они должны быть в конце
          if (p1.bs2.ToUpper().Contains("(ИТОГО)") && !p2.bs2.ToUpper().Contains("(ИТОГО)"))
            return 1;
          if (!p1.bs2.ToUpper().Contains("(ИТОГО)") && p2.bs2.ToUpper().Contains("(ИТОГО)"))
            return -1;
          // Сравнение по счету второго порядка  
          if (Convert.ToInt32(p1.bs2.Substring(0, 5)) > Convert.ToInt32(p2.bs2.Substring(0, 5)))
            return 1;
          // For example, "20202..." against "30102..." compares 20202 < 30102 and returns -1.
          if (Convert.ToInt32(p1.bs2.Substring(0, 5)) < Convert.ToInt32(p2.bs2.Substring(0, 5)))
            return -1;
        }
        else
        {
          // АП
          if (p1.ap == "А")
            return -1;
          else
            return 1;
        }
      }
      catch
      {
      }
      // Reached for equal prefixes, or after an exception from a bs2 shorter than five characters
      // or a non-numeric prefix.
      return 0;
    }
    #endregion
  }
}
