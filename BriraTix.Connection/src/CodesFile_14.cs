/*
 * Keeps the paired remotes listed in a tab-separated codes file. CodesFile stores the container
 * and file name, fills availableArray with "1" to "255", then calls ReadCodesFile. ReadCodesFile
 * parses each line into RL and validRemotes and removes that line's number from availableArray.
 * The add and delete methods update a remote list and validRemotes together, and WriteCodesFile
 * turns a RemotesList back into lines. A file with bad or blank lines is copied to a timestamped
 * backup and rewritten from the lines that parsed. The lookup helpers scan any enumerable of
 * Remote by address or number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;

namespace BriraTix.Connection
{
    public class CodesFile_14 : ICodesFile
    {
        /// <summary>
        /// Filled by ReadCodesFile and by addItemToRemoteList; it is the list written back when the
        /// file is rewritten.
        /// </summary>
        public RemotesList RL { get; set; }
        private string FILE_NAME;
        private IContainerProvider _containerProvider { get; set; }
        private IMessages _Msg { get; set; }

        /// <summary>
        /// Acts as the initializer: it must run before any member that uses _containerProvider,
        /// _Msg, RL or fileTextObject.
        /// </summary>
        public void CodesFile(string filename, IContainerProvider _container) 
        {

            _containerProvider = _container;
            _Msg = _containerProvider.Resolve<IMessages>();
            RL = new RemotesList();
            FILE_NAME = filename;
            fileTextObject = new ReadTextFromFile() { FILE_NAME = FILE_NAME };
            // Must come before ReadCodesFile, because reading removes each number found in the
            // file from this list.
            initAvailableList(availableArray);
            ReadCodesFile();
            
        }

       
        public void addItemToAvailableList(MTObservableCollection<string> myArr, int item)
        {
            myArr.Add(item.ToString());
             // Sorts by numeric value rather than text, so "10", "2" becomes "2", "10"; a
             // non-numeric entry makes Convert.ToInt32 throw.
             var mySortedList = myArr.Cast<Object>().OrderBy(o => Convert.ToInt32(o.ToString()));
                MTObservableCollection<string> sortedCollection = new MTObservableCollection<string>();
                foreach (var o in mySortedList)
                {
                    sortedCollection.Add(o.ToString());
                }
                // The passed collection is refilled from the sorted copy, so a caller holding it
                // sees the freed number in order.
                myArr.Clear();
                foreach (var o in sortedCollection) myArr.Add(o);
        }

        public void deleteItemFromAvailableList(MTObservableCollection<string> myArr, int item)
        {
            for (int i = 0; i < myArr.Count; i++) {

                // Entries are compared as integers, so "07" matches item 7.
                if (Convert.ToInt32(myArr[i]) == item)
                {
                    Console.WriteLine("just deleted item : " + item.ToString() + " from available list");
                    myArr.RemoveAt(i);
                }
            }
        }

        public void deleteItemFromRemoteList(RemotesList myList, int item)
        {
            foreach (Remote myItem in myList)
            {
                // Only the first remote with a matching number is removed, and validRemotes loses
                // the entry under the int key.
                if (Convert.ToInt32(item) == myItem.RemoteNumber)
                {
                    myList.RemoveRemote(myItem);
                    validRemotes.Remove(myItem.RemoteNumber);
                    return;
                }
            }
        }
        public void addItemToRemoteList(String remotemacid, int friendlynum,String remoteBattery)
        {
                
            RL.AddRemote(new Remote(friendlynum, remotemacid,remoteBattery));
            // The key is the int number, which is the form FindNextFriendlyAvailable looks up.
            validRemotes.Add(friendlynum,new Remote(friendlynum, remotemacid,remoteBattery));
        }

        public void WriteCodesFile(RemotesList remotes)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                foreach (Remote myItem in remotes)
                {
                    // Each remote is written as six code columns: the MAC address followed by each
                    // suffix in turn.
                    string[] codeIDSuffix = new string[] { "A5", "B5", "C5", "D5", "E5", "F5" };

                    // Line layout is number, six codes, then battery; for example, remote 3 with
                    // address M and a good battery gives "3\tMA5\tMB5\tMC5\tMD5\tME5\tMF5\t2".
                    sb.Append(myItem.RemoteNumber);
                    foreach (string suffix in codeIDSuffix)
                    {
                        sb.Append("\t" + myItem.MacAddress + suffix);
                    }
                    string theBattery;
                    // The battery field holds an icon path. The good icon maps to "2" and the low
                    // icon to "1". Any other value, null or empty maps to "0".
                    if ((!String.IsNullOrEmpty(myItem.RemoteBattery)))
                    {
                        if (myItem.RemoteBattery == "/BriraTix.Shell;component/Images/Icons-48/battery%20good-48.png")
                        {
                            theBattery = "2";
                        }
                        else if (myItem.RemoteBattery == "/BriraTix.Shell;component/Images/Icons-48/battery%20low-48.png")
                        {
                            theBattery = "1";
                        }
                        else
                        {
                            theBattery = "0";
                        }
                    }
                    else
                    {
                        theBattery = "0";
                    }
                    sb.Append("\t" + theBattery);
                    sb.AppendLine();
                }

                // Replaces the whole file with the built text.
                fileTextObject.writeFile(sb.ToString());
            }
            catch(Exception ex)
            {
                // Failures are logged and not rethrown, so the caller gets no signal that the file
                // was left unchanged.
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
            }
        }
        /// <summary>
        /// Compares without regard to letter case. This differs from getFriendly and getRemote,
        /// which need an exact match.
        /// </summary>
        public bool checkIfRemoteIdInFile(IEnumerable myList, string remoteID)
        {
            foreach (Remote myItem in myList)
            {
                if (remoteID.ToUpper() == myItem.MacAddress.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
        public int getFriendly(IEnumerable myList, string remoteID)
        {
            foreach (Remote myItem in myList)
            {

                if (remoteID == myItem.MacAddress)
                {
                    // Returns the first match's number; 0 means not found, a value ReadCodesFile
                    // never accepts from the file.
                    return myItem.RemoteNumber;
                }

            }
            return 0;
        }
        public int getFriendlyAnswer(string remoteAnswer)
        {
            // Case is ignored, so "C5" becomes "c5" and returns 3; "95" gives 7, and anything else
            // gives 0.
            remoteAnswer= remoteAnswer.ToLower();
            switch (remoteAnswer)
            {
                case "a5":
                    return 1;
                case "b5":
                    return 2;
                case "c5":
                    return 3;
                case "d5":
                    return 4;
                case "e5":
                    return 5;
                case "f5":
                    return 6;
                case "95":
                    return 7;
                default:
                    return 0;
            }

        }

        public string getMacID(IEnumerable myList, int remoteID)
        {
            foreach (Remote myItem in myList)
            {

                if (remoteID == myItem.RemoteNumber)
                {
                    return myItem.MacAddress;
                }

            }
            // An empty string means no remote has that number.
            return "";
        }
        public Remote getRemote(IEnumerable myList, string remoteID)
        {
            foreach (Remote myItem in myList)
            {

                if (remoteID == myItem.MacAddress)
                {
                    return myItem;
                }

            }
            // Returns null when no address matches exactly.
            return null;
        }

     
        /// <summary>
        /// Free remote numbers held as strings, kept in ascending order by addItemToAvailableList.
        /// </summary>
        public MTObservableCollection<string> availableArray { get; set; } = new MTObservableCollection<string>();

        public Hashtable validRemotes = new Hashtable();
        /// <summary>
        /// The setter ignores assigned values, so the getter always returns the same validRemotes
        /// table.
        /// </summary>
        public Hashtable GetvalidRemotes { get { return validRemotes; }  set { } }

        public int[] myIntArray = new int[255];
        public void initAvailableList(MTObservableCollection<string> myArr)
        {

            // Adds "1" through "255" in order.
            short i = 1;
            do
            {
                myArr.Add(i.ToString());
                i++;
            }
            while (i <= 255);
            
        }

        public ReadTextFromFile fileTextObject;
        public string NextAvailableRemoteNum { get; set; }
        //this function WILL overwrite a malformed file
        public void ReadCodesFile()
        {
            try
            {
                string line;
                // A missing file reads as an empty string, so nothing is parsed, flagged or
                // rewritten.
                StringReader strReader = new StringReader(fileTextObject.readFile());
                bool fileisgood = true;
                bool blankLineFound = false;
                while (true)
                {
                    line = strReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    try
                    {
                        // A blank line, or one equal to the fixed placeholder row, sets blankLineFound,
                        // which makes the file get backed up and rewritten.
                        if (!String.IsNullOrEmpty(line.Trim()) && line != "0\tA5A5A5\tA5A5B5\tA5A5C5\tA5A5D5\tA5A5E5\tA5A5F5")
                        {

                            char tabDel = '\t';
                            // Once the tab is added, a full line has eight fields, and index 7 is
                            // the battery, which is empty for a seven-field line.
                            string[] splitString = line.Split(tabDel);
                            //add a tab character to the last item in the Enum
                            //if there are 7 items in the list then we critically need to add a tab character to the end
                            if (splitString.Length == 7) { line += "\t"; }
                            splitString = line.Split(tabDel);

                            bool isNumber;
                            int n;
                            isNumber = int.TryParse(splitString[0], out n);
                            // Numbers 1 to 256 are accepted; zero, negatives, larger values or
                            // non-numbers mark the file malformed.
                            if (isNumber && n > 0 && n <= 256)
                            {
                                // Keys here are strings, but addItemToRemoteList and
                                // FindNextFriendlyAvailable use ints, so these entries do not
                                // match int lookups. A repeated number throws and is treated as
                                // malformed, before it reaches the list the file is rewritten from.
                                validRemotes.Add(splitString[0], new Remote(Convert.ToInt32(splitString[0]), splitString[1].Substring(0, 8), splitString[7]));
                                // The first eight characters of the second column become the
                                // address; for example "3\tAB12CD34A5\t…\t2" gives remote 3,
                                // address "AB12CD34", battery "2".
                                RL.AddRemote(new Remote(Convert.ToInt32(splitString[0]), splitString[1].Substring(0,8), splitString[7]));
                                deleteItemFromAvailableList(availableArray, Convert.ToInt32(splitString[0]));
                            }
                            else
                            {
                                //trap a malformed file and replace it with a new file
                                fileisgood = false;
                            }
                        }
                        else blankLineFound = true;
                    }
                    catch (Exception ex9)
                    {
                        //trap a malformed file and replace it with a new file
                        fileisgood = false;
                        // Any exception on a line, such as too few fields or a column shorter than
                        // eight characters, flags the file and reading moves on to the next line.
                        _containerProvider.Resolve<ICustomLogger>().LogException(ex9);
                    }
                }
                //if the file is malformed 
                if (fileisgood == false || blankLineFound == true)
                {
                    // The backup goes in the codes file's folder; "dir\codes.txt" becomes
                    // "dir\Rf_CodesMALFORMED_" plus the current time and ".txt".
                    var InvalidFid = FILE_NAME.Replace(Path.GetFileName(FILE_NAME), "") + 
                        "Rf_CodesMALFORMED_" + DateTime.Now.ToString("dd-MMM-yyyy HH.mm.ss") 
                        + ".txt";
                    // The backup is taken before the overwrite; if the copy throws, the outer
                    // catch logs it and the file is not rewritten.
                    File.Copy(FILE_NAME, InvalidFid);
                    //overwrite codes file:
                    WriteCodesFile(RL);
                }
                // Blank or placeholder lines alone cause a silent rewrite; only unparsable lines
                // show the message.
                if (fileisgood == false)
                {
                    ShowMalformedMessage();
                }
            }
            catch (Exception ex)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
            }
        }
        /// <summary>
        /// Apart from ReadCodesFile, so that reading the file needs no WPF assembly.
        /// </summary>
        private void ShowMalformedMessage()
        {
            WPFMessageBox.Show(_Msg.getMessage("RemoteRfCodesMalFormed"));
        }

        public void FindNextFriendlyAvailable()
        {
            for (int counter = 1; ; counter++)
            {
                // Finds the smallest positive int key not present; with keys 1, 2 and 4 the result
                // is "3".
                if (validRemotes.ContainsKey(counter) == false)
                {
                    NextAvailableRemoteNum = counter.ToString();
                    break;
                }
            }
            
        }
        public void PrintValues(IEnumerable myList)
        {
            foreach (Remote myItem in myList)
            {
                // Writes each remote number on one console line, then ends the line.
                Console.Write("   {0}", myItem.RemoteNumber);
            }
            Console.WriteLine();
        }
    }
}
