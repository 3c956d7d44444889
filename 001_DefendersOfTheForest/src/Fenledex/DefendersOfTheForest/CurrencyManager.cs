using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// The wallet: coins, the shop's goodies with the steps bought, and whether ads were removed.
    /// The goodies are defined in Settings/Goodies; the wallet is saved to Wallet.txt in
    /// persistentDataPath.
    /// </summary>
    public class CurrencyManager
    {
        private static CurrencyManager current;
        private string walletPath;
        private int coins;
        private bool isAdsRemoved;
        private Dictionary<string, List<Goody>> goodiesCategorized = new Dictionary<string, List<Goody>>();

        public static CurrencyManager Current
        {
            get { return current; }
        }
        public int Coins
        {
            get { return coins; }
        }
        public bool IsAdsRemoved
        {
            get { return isAdsRemoved; }
        }
        /// <summary>
        /// Group name (a unit name, or General) to its goodies, in file order.
        /// </summary>
        public Dictionary<string, List<Goody>> GoodiesCategorized
        {
            get { return goodiesCategorized; }
        }

        public static void Init()
        {
            current = new CurrencyManager();
            current.LoadGoodies();
            current.walletPath = Application.persistentDataPath + "/" + "Wallet.txt";
            // First run: an empty wallet is written, as LevelManager does with its progress file.
            if (File.Exists(current.walletPath) == false)
            {
                current.SaveWallet();
            }
            else
            {
                current.LoadWallet();
            }
        }

        /// <summary>
        /// Goodies file format: a [Group] line starts a group; each line after it is
        /// "name|value per step|price,price,...". Lines starting with // are comments.
        /// </summary>
        private void LoadGoodies()
        {
            TextAsset file = Resources.Load("Settings/Goodies") as TextAsset;
            string group = string.Empty;
            using (TextReader reader = new StringReader(file.text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("//"))
                        continue;
                    if (line[0] == '[' && line[line.Length - 1] == ']')
                    {
                        group = line.Substring(1, line.Length - 2);
                        goodiesCategorized.Add(group, new List<Goody>());
                        continue;
                    }
                    string[] fields = line.Split('|');
                    Goody goody = new Goody();
                    goody.Group = group;
                    goody.Name = fields[0];
                    goody.Value = float.Parse(fields[1], System.Globalization.CultureInfo.InvariantCulture);
                    goody.Prices = System.Array.ConvertAll(fields[2].Split(','), int.Parse);
                    goodiesCategorized[group].Add(goody);
                }
            }
        }

        /// <summary>
        /// First line "coins|ads removed", then one "full name|steps bought" line per goody.
        /// </summary>
        private void SaveWallet()
        {
            using (TextWriter writer = new StreamWriter(walletPath))
            {
                writer.WriteLine(coins.ToString() + "|" + (isAdsRemoved ? "1" : "0"));
                foreach (List<Goody> group in goodiesCategorized.Values)
                {
                    foreach (Goody goody in group)
                    {
                        writer.WriteLine(goody.FullName + "|" + goody.Amount.ToString());
                    }
                }
            }
        }

        private void LoadWallet()
        {
            string[] lines = File.ReadAllLines(walletPath);
            string[] first = lines[0].Split('|');
            coins = int.Parse(first[0]);
            isAdsRemoved = first[1] == "1";
            for (int c = 1; c < lines.Length; c++)
            {
                string[] fields = lines[c].Split('|');
                Goody goody = GetGoodyByFullName(fields[0]);
                // A goody no longer in the goodies file is dropped.
                if (goody != null)
                    goody.Amount = int.Parse(fields[1]);
            }
        }

        private Goody GetGoodyByFullName(string fullName)
        {
            foreach (List<Goody> group in goodiesCategorized.Values)
            {
                foreach (Goody goody in group)
                {
                    if (goody.FullName == fullName)
                        return goody;
                }
            }
            return null;
        }

        public Goody GetGoodyByName(string group, string name)
        {
            return GetGoodyByFullName(group + "." + name);
        }

        /// <summary>
        /// What the steps bought add to a unit's stat; 0 when the unit has no goody for it.
        /// </summary>
        public float GetTotalStats(string unitName, string statName)
        {
            Goody goody = GetGoodyByName(unitName, statName);
            return goody == null ? 0 : goody.GetTotalValue();
        }

        public void AddCoins(int amount)
        {
            coins += amount;
            SaveWallet();
        }

        /// <summary>
        /// Buys the next step when one is left and the coins cover its price.
        /// </summary>
        public bool Buy(string fullName)
        {
            Goody goody = GetGoodyByFullName(fullName);
            if (goody == null || goody.Amount >= goody.Prices.Length || goody.Prices[goody.Amount] > coins)
                return false;
            coins -= goody.Prices[goody.Amount];
            goody.Amount++;
            SaveWallet();
            return true;
        }

        public void RemoveAds(bool yea)
        {
            isAdsRemoved = yea;
            SaveWallet();
        }
    }
}
