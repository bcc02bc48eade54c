/*
 * Collects optional date and recording-length limits in a search window, turns them into SQL
 * condition text appended to the public querySearch string, then closes so the caller can read the
 * result. Checkbox handlers enable the matching pickers or time combos, and Window_Loaded fills
 * the hour, minute and second combos. calculateRecordTime turns combo selections into second
 * counts held in minTime and maxTime. searchSqLite runs from the search button or the Enter key
 * and reads those fields and the date pickers; each clause starts with " and", so querySearch must
 * already end in a condition that can take more.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RecordArchiver
{
    /// <summary>
    /// Interaction logic for frmSearch.xaml
    /// </summary>
    public partial class frmSearch : Window
    {

        /// <summary>
        /// Lengths in seconds set only by calculateRecordTime; they stay 0 until it runs and keep
        /// their last value when it returns early.
        /// </summary>
        private int maxTime;
        private int minTime;
        /// <summary>
        /// Clauses are appended to whatever the caller put here; a null value is treated as empty
        /// by string concatenation.
        /// </summary>
        public string querySearch;
        public frmSearch()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Pads a one-character number with a leading zero, so 7 gives "07" and 12 stays "12".
        /// </summary>
        private string TwoDigits(int value)
        {
            if (value.ToString().Length < 2)
                return "0" + value.ToString();
            else
                return value.ToString();
        }
        public void searchSqLite()
        {
            try
            {
                string afterDate = "", beforeDate = "";

                // A ticked box with an empty picker shows a message and returns before any clause
                // is added or the window closes.
                if (checkBoxAfterDate.IsChecked == true)
                {
                    if (string.IsNullOrWhiteSpace(DateTimePickerAfter.Text))
                    {
                        MessageBox.Show("Please pick after date");
                        return;
                    }
                    // Builds yyyy-MM-ddTHH:mm text, so month 3, day 5, hour 9, minute 7 become
                    // "-03-05T09:07" after the year. With a four-digit year, the fixed widths keep
                    // text order the same as time order.
                    afterDate = DateTimePickerAfter.SelectedDate.Value.Year.ToString() + "-" + TwoDigits(DateTimePickerAfter.SelectedDate.Value.Month) + "-" + TwoDigits(DateTimePickerAfter.SelectedDate.Value.Day) + "T" + TwoDigits(DateTimePickerAfter.SelectedDate.Value.Hour) + ":" + TwoDigits(DateTimePickerAfter.SelectedDate.Value.Minute);
                }

                if (checkBoxBeforeDate.IsChecked == true)
                {
                    if (string.IsNullOrWhiteSpace(DateTimePickerbefore.Text))
                    {
                        MessageBox.Show("Please pick before date");
                        return;
                    }
                    beforeDate = DateTimePickerbefore.SelectedDate.Value.Year.ToString() + "-" + TwoDigits(DateTimePickerbefore.SelectedDate.Value.Month) + "-" + TwoDigits(DateTimePickerbefore.SelectedDate.Value.Day) + "T" + TwoDigits(DateTimePickerbefore.SelectedDate.Value.Hour) + ":" + TwoDigits(DateTimePickerbefore.SelectedDate.Value.Minute);

                }




                // At most one of these three branches runs. An indeterminate (null) check state
                // matches none of them, so no date clause is added.
                if (checkBoxAfterDate.IsChecked == true && checkBoxBeforeDate.IsChecked == true)
                {
                    querySearch += @" and  dateRecorded >='" + afterDate + "' AND dateRecorded <='" + beforeDate + "'";
                }
                if (checkBoxAfterDate.IsChecked == true && checkBoxBeforeDate.IsChecked == false)
                {
                    querySearch += @" and dateRecorded >='" + afterDate + "'";
                }


                if (checkBoxAfterDate.IsChecked == false && checkBoxBeforeDate.IsChecked == true)
                {
                    querySearch += @" and dateRecorded <='" + beforeDate + "'";
                }

                // The length bounds are the second counts from minTime and maxTime, written inside
                // quotes, so 1 h 2 min 3 s is sent as '3723'.
                if (cbMinRecTime.IsChecked == true && cbMaxRecTime.IsChecked == false)
                {
                    querySearch += @" and recordLength >= '" + minTime.ToString() + "'";
                }

                if (cbMinRecTime.IsChecked == false && cbMaxRecTime.IsChecked == true)
                {
                    querySearch += @" and recordLength <= '" + maxTime.ToString() + "'";
                }

                if (cbMinRecTime.IsChecked == true && cbMaxRecTime.IsChecked == true)
                {
                    querySearch += @" and recordLength >= '" + minTime.ToString() + @"' AND recordLength <= '" + maxTime.ToString() + @"'";
                }
                // Closing only after every clause is added gives the caller a complete
                // querySearch. An exception shows a message and leaves the window open.
                Close();


            }
            catch (Exception ex) { MessageBox.Show(ex.ToString(), "d25"); }

        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            searchSqLite();
        }

        private void checkBoxAfterDate_Checked(object sender, RoutedEventArgs e)
        {
            DateTimePickerAfter.IsEnabled = (bool)checkBoxAfterDate.IsChecked;
        }

        private void checkBoxBeforeDate_Checked(object sender, RoutedEventArgs e)
        {
            DateTimePickerbefore.IsEnabled = (bool)checkBoxBeforeDate.IsChecked;
        }

        private void cbMinRecTime_Checked(object sender, RoutedEventArgs e)
        {
            // Unticking clears the shown total, but minTime keeps its value; searchSqLite ignores
            // it only because the box is unticked.
            comboMinHours.IsEnabled = comboMinMinutes.IsEnabled = comboMinSeconds.IsEnabled = (bool)cbMinRecTime.IsChecked;
            if (!(bool)cbMinRecTime.IsChecked)
                lblMinTime.Text = "";

        }

        private void cbMaxRecTime_Checked(object sender, RoutedEventArgs e)
        {
            comboMaxHours.IsEnabled = comboMaxMinutes.IsEnabled = comboMaxSeconds.IsEnabled = (bool)cbMaxRecTime.IsChecked;
            if (!(bool)cbMaxRecTime.IsChecked)
                lblMaxTime.Text = "";
        }
        private void calculateRecordTime(bool isMinTime)
        {
            try
            {
                // Both the min and the max combos must all have text before either total is
                // computed; otherwise nothing changes.
                if (
                    string.IsNullOrEmpty(comboMinHours.Text) ||
                    string.IsNullOrEmpty(comboMinMinutes.Text) ||
                    string.IsNullOrEmpty(comboMinSeconds.Text) ||
                    string.IsNullOrEmpty(comboMaxHours.Text) ||
                    string.IsNullOrEmpty(comboMaxMinutes.Text) ||
                    string.IsNullOrEmpty(comboMaxSeconds.Text)
                    )
                    return;

                if (isMinTime)
                {
                    // SelectedItem is either a padded string such as "05" or an int, and
                    // Convert.ToInt16 accepts both; 23 h 59 min 59 s gives 86399.
                    minTime = Convert.ToInt16(comboMinHours.SelectedItem) * 3600 + Convert.ToInt16(comboMinMinutes.SelectedItem) * 60 + Convert.ToInt16(comboMinSeconds.SelectedItem);
                    lblMinTime.Text = minTime.ToString() + " sec";
                }
                else
                {
                    maxTime = Convert.ToInt16(comboMaxHours.SelectedItem) * 3600 + Convert.ToInt16(comboMaxMinutes.SelectedItem) * 60 + Convert.ToInt16(comboMaxSeconds.SelectedItem);
                    lblMaxTime.Text = maxTime.ToString() + " sec";
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.ToString(), "pb3"); }
        }

        private void comboMinHours_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Recomputes only the minimum total.
            calculateRecordTime(true);
        }

        private void txtPutSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as the search button.
            if (e.Key == Key.Return)
                searchSqLite();
        }

        private void comboMaxSeconds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Recomputes only the maximum total.
            calculateRecordTime(false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // One 60-step loop fills minutes and seconds with 0–59 and hours with 0–23. Values
            // below 10 are added as zero-padded strings, the rest as ints.
            for (int i = 0; i < 60; i++)
            {
                if (i < 24)
                {
                    if (i < 10)
                    {
                        comboMinHours.Items.Add("0" + i.ToString());
                        comboMaxHours.Items.Add("0" + i.ToString());
                    }
                    else
                    {
                        comboMinHours.Items.Add(i);
                        comboMaxHours.Items.Add(i);
                    }
                }
                if (i < 10)
                {
                    comboMinMinutes.Items.Add("0" + i.ToString());
                    comboMaxMinutes.Items.Add("0" + i.ToString());
                    comboMinSeconds.Items.Add("0" + i.ToString());
                    comboMaxSeconds.Items.Add("0" + i.ToString());
                }
                else
                {
                    comboMinMinutes.Items.Add(i);
                    comboMaxMinutes.Items.Add(i);
                    comboMinSeconds.Items.Add(i);
                    comboMaxSeconds.Items.Add(i);
                }
            }
            // Index 0 shows 00 in every combo, which gives the text checks in calculateRecordTime
            // something to pass.
            comboMaxSeconds.SelectedIndex = 0;
            comboMinSeconds.SelectedIndex = 0;
            comboMinMinutes.SelectedIndex = 0;
            comboMaxMinutes.SelectedIndex = 0;
            comboMinHours.SelectedIndex = 0;
            comboMaxHours.SelectedIndex = 0;
        }
    }
}
