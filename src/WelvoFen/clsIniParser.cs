/*
 * Reads an INI file into one table keyed by section name and key. Callers can list sections and
 * keys, read, add, replace and remove values, and write the table back out. The private Section
 * struct is the table key, and as a struct its equality compares both fields by value, so Get, Add
 * and Remove can build a fresh key and still find a stored entry. Keys without an "=" keep a null
 * value, which SaveAs writes back as a bare key. Sections and keys come out in Hashtable order,
 * not file order.
 */
using System;
using System.Collections;                         // for HashTable
using System.IO;                                 // for FileNotFound

namespace WelvoFen
{
    public class clsIniParser
    {
        #region Data Members
        /// <summary>
        /// The path used by Save, which is empty after the parameterless constructor and then makes
        /// Save throw until SaveAs has run.
        /// </summary>
        String iniFilename;
        private struct Section
        {
            public string Name;
            public string Key;
        }
        readonly Hashtable keyTable = new Hashtable();
        #endregion
        // **********************************************************
        //  Constructor
        // **********************************************************
        public clsIniParser()
        {
            this.iniFilename = "";
        }
        public clsIniParser(string iniPath)
        {
            TextReader iniFile = null;
            string strLine, currentRoot;
            string[] keyPair;

            // Checked up front so that a missing file raises FileNotFoundException naming the
            // path.
            if (!File.Exists(iniPath))
                throw (new FileNotFoundException("Cannot find", iniPath));
            this.iniFilename = iniPath;
            // Key lines before the first section header are filed under an empty section name.
            currentRoot = "";
            try
            {
                // Open the file using a stream reader for an easy text file read
                iniFile = new StreamReader(iniPath);
                strLine = iniFile.ReadLine();
                while (strLine != null)
                {
                    // Lines are trimmed, so indented headers and keys are accepted. No comment
                    // syntax exists, so a line such as ";note" is stored as a key with a null
                    // value.
                    strLine = strLine.Trim();
                    if (strLine == "")
                    { }
                    else if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                    {
                        // For "[REPORTGEN]" the section becomes REPORTGEN, and the text inside the
                        // brackets is not trimmed.
                        currentRoot = strLine.Substring(1, strLine.Length - 2);
                    }
                    else // assume keypair seperated by '='
                    {
                        Section sectionPair;
                        string value = null;
                        char[] charSeperators = new char[] { '=' };
                        // Splits at the first "=" only, so args=a=b gives key args and value a=b.
                        // Neither part is trimmed, so "log = x" stores key "log " and value " x".
                        keyPair = strLine.Split(charSeperators, 2);
                        sectionPair.Name = currentRoot;
                        sectionPair.Key = keyPair[0];
                        if (keyPair.Length > 1)
                            value = keyPair[1];
                        // A key repeated within one section makes Add throw ArgumentException,
                        // which ends the load after finally closes the file.
                        this.keyTable.Add(sectionPair, value);
                    }
                    strLine = iniFile.ReadLine();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (iniFile != null)
                    iniFile.Close();
            }
            return;
        }
        /// <summary>
        /// A header with no keys under it never enters the table, so that section is not listed.
        /// </summary>
        public string[] GetSections()
        {
            ArrayList sections = new ArrayList();

            // Gather list of unique sections
            foreach (Section sectionPair in this.keyTable.Keys)
            {
                if (!sections.Contains(sectionPair.Name))
                    sections.Add(sectionPair.Name);
            }
            return (string[])sections.ToArray(typeof(string));
        }
        // Enumerate all keys in a section:
        public string[] GetKeys(string section)
        {
            // Section names compare case-sensitively, and an unknown section yields an empty
            // array.
            ArrayList sectionList = new ArrayList();

            foreach (Section sectionPair in this.keyTable.Keys)
            {
                if (sectionPair.Name == section)
                    sectionList.Add(sectionPair.Key);
            }
            return (string[])sectionList.ToArray(typeof(string));
        }
        // Get:


        public string Get(string section, string key)
        {
            Section sectionPair;
            sectionPair.Name = section;
            sectionPair.Key = key;
            // Returns null both for a missing key and for a key stored without "=".
            return (string)this.keyTable[sectionPair];
        }
        // Add set a new key or modify existing key
        public void Add(string section, string key, string value)
        {
            Section sectionPair;
            sectionPair.Name = section;
            sectionPair.Key = key;
            // The old entry is removed first so the key is replaced instead of making
            // Hashtable.Add throw.
            if (this.keyTable.ContainsKey(sectionPair))
                this.keyTable.Remove(sectionPair);
            this.keyTable.Add(sectionPair, value);
        }
        public void Remove(string section, string key)
        {
            Section sectionPair;
            sectionPair.Name = section;
            sectionPair.Key = key;
            if (this.keyTable.ContainsKey(sectionPair))
                this.keyTable.Remove(sectionPair);
        }
        public void Save()
        {
            if ("" != this.iniFilename)
                this.SaveAs(this.iniFilename);
            else
            {
                Exception iniSaveError = new Exception("No current filename.  You must call SaveAs.");
                throw iniSaveError;
            }
        }
        public void SaveAs(string newFilename)
        {
            TextWriter iniFile = null;
            ArrayList sections = new ArrayList();
            try
            {
                // Loop thru all unqiue sections in Hashtable
                // foreach unqiue section output [section] name pair a Section
                //      for each keyvalue pair in that unique section
                //      if value != null output = pair
                //**Open the file using a stream writer for an easy text file write
                iniFile = new StreamWriter(newFilename);

                // Unique section names are collected first, and the whole table is then rescanned
                // for each section to write its keys under its header.
                foreach (Section sectionPair in this.keyTable.Keys)
                {
                    if (!sections.Contains(sectionPair.Name))
                        sections.Add(sectionPair.Name);
                }
                foreach (string section in sections)
                {
                    iniFile.WriteLine("[" + section + "]");
                    foreach (Section sectionPair in this.keyTable.Keys)
                    {
                        if (sectionPair.Name == section)
                        {
                            string keyValue = (string)this.keyTable[sectionPair];
                            iniFile.WriteLine(sectionPair.Key + ((keyValue == null) ? "" : "=" + keyValue));
                        }
                    }
                    iniFile.WriteLine();    // Blank line between sections
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (iniFile != null)
                {
                    iniFile.Close();
                    // Once the writer has opened, the stored name becomes newFilename, so a later
                    // Save writes there.
                    this.iniFilename = newFilename;
                }
            }
            return;
        }
    }
}
