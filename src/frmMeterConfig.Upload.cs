using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace MeterView
{
	public partial class frmMeterConfig : System.Windows.Forms.Form
	{
		#region Firmware 2.0 related
		/// <summary>
		/// Writes the firmware 2.0 settings as a fixed sequence of commands and advances the
		/// progress form by one step per command. It returns false and shows a message at the first
		/// upload that fails. Commands already sent stay on the meter.
		/// </summary>
		private bool Upload20Settings( string address, FrmProgress frmProgress )
		{

			// First thing we need to do is compute the maximum number of progress
			// steps.  This will be equal to the number of commands we have to 
			// issue plus 4 for retrieving the configurtion back up from the meter.
			// However - we will add one additional for the current firmware version
			// detection step performed previously.
			//
			// 27 separate commands at time of this writing + 4.  Note that for this
			//  version, each step is a command

			frmProgress.AddSteps(30);

			//Settings to program
			string BASE = null;
			int decimalIndex = 0;
			string s = null;
					
			////////////////////////////////////////////Meter Configuration //input Type
			
			//Input Type (DAC Type input is always DAC Type)
			decimalIndex = cbDecimalI.Items.Count - (cbDecimalI.SelectedIndex + 1);			
			
			// The first 9 bits are the current input type prefix. The next 3 bits encode decimal
			// places and the last 4 bits are fixed, giving 16 bits in total.
			for(int i=0; i<6; i++)
			{
				BASE = "000100011";

				// decimalIndex counts from the end of the list. With 4 items, SelectedIndex 0
				// gives 4 - 1 = 3, which is "011". SelectedIndex 3 gives 0, which is "110".
				if(decimalIndex == 1)
				{
					BASE += "001";
				} 
				else if(decimalIndex == 2) 
				{ 
					BASE += "010";
				} 
				else if(decimalIndex == 3) 
				{ 
					BASE += "011";
				} 
				else if(decimalIndex == 0) 
				{ 
					BASE += "110";
				};

				BASE += "0100"; //units: not used with dac, decimal point

				// Converts the 16-bit binary string to hex for command 20.
				BASE = MVHelper.Bin2Hex(BASE);

				if( Upload( "20", address, BASE ) == false )
				{
					MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return false;
				}

			}

			frmProgress.CompleteStep( 1 );

			// Tell meter we are programming scaling of current
			if( Upload( "32", address, "") == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//I1 point 1 display value (3 bytes) [“0XX”] last 3 bytes of the hex string
			if( Convert.ToSingle( this.txtScalingCurrentDisplay1.Text ) < 0 )
				s = "0-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingCurrentDisplay1.Text, 0) ) ).ToString("0000");
			else
				s = "0+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingCurrentDisplay1.Text, 0 ) ) ).ToString("0000");

			if( Upload( "2A", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//I1 point 1 input value (4 bytes)[“0000”] last 4 bytes of the hex string
			s = string.Format( "{0:X}", 25 ) + MVHelper.FloatToHex( 100 * Convert.ToSingle( this.txtScalingCurrentInput1.Text ) );

			if( Upload( "35", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//I1 point 2 display value (3 bytes)[“1XX”]
			if( Convert.ToSingle( this.txtScalingCurrentDisplay2.Text ) < 0 )
				s = "1-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingCurrentDisplay2.Text, 0) ) ).ToString("0000");
			else
				s = "1+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingCurrentDisplay2.Text, 0 ) ) ).ToString("0000");

			if( Upload( "2A", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//I1 point 2 input value (4 bytes)[“0000”]
			s = string.Format( "{0:X}", 26 ) + MVHelper.FloatToHex( 100 * Convert.ToSingle( this.txtScalingCurrentInput2.Text ) );

			if( Upload( "35", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//Store Current Scaling Settings
			//Store Current Scaling Settings(6 bytes) [“0I”]
			if( Upload( "33", address, "I" ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}	

			frmProgress.CompleteStep( 1 );

			System.Threading.Thread.Sleep(500);

			//Voltage Input Type

			// input type for firmware version 2.0
			//
			//	00000001

			//Input Type
			decimalIndex = cbDecimalV.Items.Count - (cbDecimalV.SelectedIndex + 1);
			// The voltage input type uses the same layout as the current input type but a
			// different 9-bit prefix.
			BASE = "000000001";

			if(decimalIndex == 1)
			{
				BASE += "001";
			} 
			else if(decimalIndex == 2) 
			{ 
				BASE += "010";
			} 
			else if(decimalIndex == 3) 
			{ 
				BASE += "011";
			} 
			else if(decimalIndex == 0) 
			{ 
				BASE += "110";
			};

			BASE += "0100"; //units: not used with dac, decimal point

			BASE = MVHelper.Bin2Hex(BASE);
			// The hex result always gets "00" prepended. The temperature type below pads only when
			// the hex is 2 characters long.
			BASE = "00" + BASE;

			if( Upload( "20", address, BASE ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			// Tell meter we are programming voltage scaling
			if( Upload( "32", address, "") == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//V1 point 1 display value (3 bytes)[“2XX”]
			if( Convert.ToSingle( this.txtScalingVoltageDisplay1.Text ) < 0 )
				s = "2-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingVoltageDisplay1.Text, 0) ) ).ToString("0000");
			else
				s = "2+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingVoltageDisplay1.Text, 0 ) ) ).ToString("0000");

			if( Upload( "2A", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//V1 point 1 input value (4 bytes)[“0000”]
			s = string.Format( "{0:X}", 27 ) + MVHelper.FloatToHex( 100 * Convert.ToSingle( this.txtScalingVoltageInput1.Text ) );

			if( Upload( "35", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );
			
			//V1 point 2 display value (3 bytes)[“3XX”]
			if( Convert.ToSingle( this.txtScalingVoltageDisplay2.Text ) < 0 )
				s = "3-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingVoltageDisplay2.Text, 0) ) ).ToString("0000");
			else
				s = "3+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtScalingVoltageDisplay2.Text, 0 ) ) ).ToString("0000");

			if( Upload( "2A", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//V1 point 2 input value (4 bytes)[“0000”]
			s = string.Format( "{0:X}", 28 ) + MVHelper.FloatToHex( 100 * Convert.ToSingle( this.txtScalingVoltageInput2.Text ) );

			if( Upload( "35", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );

			//Store Voltage Scaling Settings
			//V1 Store Voltage Scaling Settings(6 bytes)[“0V”]
			if( Upload( "33", address, "V" ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//------------------------------------------------

			//Temp Sensor 

			System.Threading.Thread.Sleep(250);

			//Input Type input type for version 2.0
			#region counter setup

				//0000 0000 rtd pt 100 temp (+)
				//0110 0110 rtd pt 100 392 temp

				//0011 0011 t type temp reduced by point one

				//0010 0010 t type temp


				//000 0 unit
				//00110011 3-point 100 ohm cotinous platinum temp

				//0000 0001 j type temp sensor         -> x is decimal place  can have either 110 or 011. but has to be right- 011:two digits after decimal- 110, off screen

				//0000 0010 k type temp
				//0000 0011 (not used)
				//0000 0100 E type
				//0000 0101 100 ohm 385 (not used)
				//0000 0110 100 ohm 392 

				//using I0-I4 for temp (10-14)
				//use bits 0-4 for block count.  could use up to 30 blocks.
				//bits 8-17 for register 1.  bits 18-27 for reg 2.
				//bits 28-30 unchangeable.  31 for power on.
					

				//use 100 - 4095
				//9-11  scaling values:  100, 010, 001, 110 , 011
				//12-15  temp unit:  0=CELSIUS, 1=FAHRENHEIT 
				//16-19  temp sensor type: 0= type J, 0001= type K, 0010= type T,  0011= Type T 0.1 degree, 0100= type E 
			#endregion

			
			if(cbInputType.SelectedIndex == 0){ BASE = "00010001"; } //rtc
			else if(cbInputType.SelectedIndex == 1){BASE = "00000000";} //type j
			else if(cbInputType.SelectedIndex == 2){BASE = "00100011";} //type t pt 100
			else if(cbInputType.SelectedIndex == 3){BASE = "00100010";} //type t

			// Index 0 gives -1 and index 1 gives 0, so Abs appends "1" (Fahrenheit) or "0"
			// (Celsius) as the unit bit.
			sbyte unit = (sbyte)(cbTemperature.SelectedIndex - 1);			
			BASE += System.Math.Abs(unit);

			// The decimal place bits follow the unit bit: 8 type bits, 1 unit bit, 3 decimal bits
			// and 4 sensor bits, 16 bits in total.
			if(displayDP == 3) { BASE += "011";} 
			else if(displayDP == 2) { BASE += "010";} 
			else if(displayDP == 1) { BASE += "001";} 
			else if(displayDP == 0) { BASE += "110";}

			// For this input type the sensor combo picks between the two platinum RTD codes
			// instead of the thermocouple codes.
			if(cbInputType.SelectedIndex == 3) //type T
			{
				//00100010 011 (1) 0 1011
				if(cbTempSensor.SelectedIndex == 0)
					BASE += "0101"; //100 ohm 385 platinum rtd
				else 
					BASE += "0110"; //100 ohm 392 platinum rtd

			}
			else
			{
				 if(cbTempSensor.SelectedIndex == 0){BASE += "0000";}
				else if(cbTempSensor.SelectedIndex == 1){BASE += "0001";}
				else if(cbTempSensor.SelectedIndex == 2){BASE += "0010";}
				else if(cbTempSensor.SelectedIndex == 3){BASE += "0011";}
				else if(cbTempSensor.SelectedIndex == 4){BASE += "0100";}
			}




			BASE = MVHelper.Bin2Hex(BASE);

			// Pads a 2-character hex result to 4 characters.
			if(BASE.Length == 2)
			{
				BASE = "00" + BASE;
			}


			if( Upload( "20", address, BASE ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			// Tell meter we are programming settings
			if( Upload( "32", address, "") == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );


			//Adjust setting
			if( Convert.ToSingle( this.txtAdjust.Text ) < 0 )
			{
				// The sign comes from the raw text, and the magnitude is padded to 3 digits. For
				// example, -5 is sent as "-000005".
				s = "-000" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtAdjust.Text, 0) ) ).ToString("000");
			}
			else
			{
				s = "+000" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtAdjust.Text, 0 ) ) ).ToString("000");
			}

			if( Upload( "24", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );


			//Filter Setting
			
			s = "+000" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtFilter.Text, 0 ) ) ).ToString("000");

			if( Upload( "22", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Bypass Setting
			s = "+000" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtBypass.Text, 0 ) ) ).ToString("000");

			if( Upload( "23", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			// Settings for 422 or 422A [RS-422 Transmit Delay]
			// for firmware version 2.0

			if(this.cbRS422.Checked == true)
			{
				// With RS-422 checked, the transmit delay is always "+000200" and the text box is
				// ignored.
				s = "+000200";
			}
			else
			{
				// For example, 15 is sent as "+000015". A value of 1000 or more makes the string
				// longer than 7 characters.
				s = "+000" + string.Format("{0:D3}",Convert.ToInt32( this.txtTransDelay.Text ));				
			}

			if( Upload( "29", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );


			//Relay Control Settings
			// First Relay Select
#region relay modes
			// MeterView Relay Operation	    New Meter Manager						Decimal End Codes
			// ======================	    ========================================	=================
			// Only A Relay (full scale)	    Full Scale High	                        110117
			// Only A Relay (Trip at value)     EMM_IU1_CFG1_HighTrip                   110113
			// Only B Relay (full scale)	    Full Scale Low							110118
			// Only B Relay (Trip at value)     EMM_IU1_CFG1_LowTrip                    110114
			// A & B Relays are alternating     EMM_IU1_CFG1_HighLowAlternat            110115

			// bit 1 = enable bit
			// bit 2 = Fail Safe  Fail Safe will not show up in menu commands until fail safe is enabled

			////////Relay 1 (A / Hi) options:
			//1:01:0:0-1
			//1:01:0:0-0
			//1:00:0:0-0
			//1:01:1:0-1
			//1:01:1:0-0
			//1:01:0:1-1
			//1:01:1:1-0
			//1:00:1:1-0
			//1:11:0:0-0
			//1:01:0:0-2
			//1:01:1:0-2
			//1:00:0:1-0
			//1:01:1:1-2
			//1:01:0:1-2
			//1:11:0:0-1
			//1:11:0:0-2
			//(total:16 1/Hi options)
			//relay 2 (B / Low) options:
			//1:11:1:0-0
			//1:00:0:1-0
			//1:01:0:0-7 
			//1:01:1:0-7 
			//1:11:1:0-1 
			//1:01:0:1-7 
			//1:01:0:1-2
			//1:01:0:1-1
			//1:01:1:0-2
			//1:01:1:0-1
			//1:11:1:0-2
			//1:00:1:1-0
			//1:01:1:1-7
			//1:01:1:1-2
			//1:01:1:1-1
			//1:00:1:1-1
			//(total: 16 B / Low options)

			//= 32 total options for 2/Dual relay setting.

			//This information can be determined as follows:

			//bit 1 = enable bit
			//bit 2 = Fail Safe

			//bit 3 = Relay 2 Select (A / Hi set to 0, B / LO set to 1),

			// Bit 4, 0 = A (High) alarm or B (Low) alarm,  
			// 2 = Alternating

			//bit 5 and 6: 
			//00 = 1/Hi or 1/Lo alarm
			//01 = 2/Hi and 2/Lo alarm 

			//bit 7 - fail safe
			//bit 8 - power on

			#endregion 


			//Relay 1
			if(cbRA1Mode.SelectedIndex == 5)
			{
				// Combo index 5 is sent as mode 7. Every other index is sent as the index itself.
				// The middle digit is the fail safe flag. For example, index 2 with fail safe on
				// gives "012".
				s = "0" + ((this.cbFailSafe1.Checked == false)? "0" : "1") + "7";
			}
			else
			{
				s = "0" + ((this.cbFailSafe1.Checked == false)? "0" : "1") + cbRA1Mode.SelectedIndex.ToString();
			}

			if( Upload( "27", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 1 Setpoint/set-point alarm
			if( Convert.ToSingle( this.txtRA1SetPoint.Text ) < 0 )
				s = "0-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA1SetPoint.Text, 0) ) ).ToString("0000");
			else
				s = "0+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA1SetPoint.Text, 0 ) ) ).ToString("0000");

			// "S" marks a setpoint and "R" marks a reset value. The first digit picks the relay,
			// so relay 1 with 150 gives "S0+000150".
			if( Upload( "26", address, "S" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 1 Set Operate Delay
			s = "0+000" + Convert.ToInt32( this.txtRA1Delay.Text ).ToString( "000" );

			// The leading "1" marks the operate delay and "0" marks the release delay. The next
			// digit is the relay. For example, relay 1 with a 15 s delay gives "10+000015".
			if( Upload( "28", address, "1" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 1 Reset
			if( Convert.ToSingle( this.txtRA1Reset.Text ) < 0 )
				s = "0-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA1Reset.Text, 0) ) ).ToString("0000");
			else
				s = "0+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA1Reset.Text, 0 ) ) ).ToString("0000");

			if( Upload( "26", address, "R" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 1 Set Release Delay
			s = "0+000" + Convert.ToInt32(this.txtRA1OffDelay.Text).ToString("000");

			if( Upload( "28", address, "0" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 2
			if(cbRA2Mode.SelectedIndex == 5)
			{
				// The first digit "1" selects relay 2. The mode digits follow the same rule as
				// relay 1, with index 5 sent as "7".
				s = "1" + ((this.cbFailSafe2.Checked == false)? "0" : "1") + "7";
			}
			else
			{
				s = "1" + ((this.cbFailSafe2.Checked == false)? "0" : "1") + cbRA2Mode.SelectedIndex.ToString();
			}

			if( Upload( "27", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );


			//Relay 2 Setpoint/set-point alarm
			if( Convert.ToSingle( this.txtRA2SetPoint.Text ) < 0 )
				s = "1-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA2SetPoint.Text, 0) ) ).ToString("0000");
			else
				s = "1+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA2SetPoint.Text, 0 ) ) ).ToString("0000");

			if( Upload( "26", address, "S" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 2 Set Operate Dela
			s = "1+000" + Convert.ToInt32( this.txtRA2Delay.Text ).ToString( "000" );

			// "1" followed by relay digit "1" is the operate delay for relay 2.
			if( Upload( "28", address, "1" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 2 Reset
			if( Convert.ToSingle( this.txtRA2Reset.Text ) < 0 )
				s = "1-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA2Reset.Text, 0) ) ).ToString("0000");
			else
				s = "1+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtRA2Reset.Text, 0 ) ) ).ToString("0000");

			if( Upload( "26", address, "R" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//Relay 2 Set Release Delay
			s = "1+000" + Convert.ToInt32(this.txtRA2OffDelay.Text).ToString("000");

			// "0" followed by relay digit "1" is the release delay for relay 2.
			if( Upload( "28", address, "0" + s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );


			//Function setting (LINEEARIZED OR EXTRACTED)
			if( this.cbFunctionType.SelectedIndex == 0) //lnearized
			{
				s = "L";
			}
			else
			{
				s = "E";
			}		

			return true;

		}
		#endregion

		#region Firmware 2.5 related
		/// <summary>
		/// Sends the firmware 2.0 sequence first, then the cutoff, the calculation mode and, when
		/// fitted, the analog output. It adds 7 steps on top of the 30 that Upload20Settings adds.
		/// </summary>
		private bool Upload25Settings( string address, FrmProgress frmProgress )
		{

			// First thing we need to do is compute the maximum number of progress
			// steps.  This will be equal to the number of commands we have to 
			// issue plus 4 for retrieving the configurtion back up from the meter.
			// However - we will add one additional for the current firmware version
			// detection step performed previously.
			//
			// 3 separate commands at time of this writing + 4.  Note that for this
			//  version, each step is a command

			frmProgress.AddSteps( 7 );

			//Most of the settings are for the firmware version 2.0
			if( Upload20Settings( address, frmProgress ) == false )
			{
				return false;
			}

			// Cutoff value
			string s = "+00" + Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtCutoff.Text, 0) ).ToString("0000");

			if( Upload( "47", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep( 1 );

			//
			// Calculation Mode
			// 
			if( this.cbFunctionType.SelectedIndex == 0) //lnearized
			{
				s = "L";
			}
			else
			{
				s = "E";
			}
						
			if( Upload( "48", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}

			frmProgress.CompleteStep(1);


			// Compared ignoring case under the current culture, so "installed" also selects this
			// branch.
			if( String.Equals(this.txtAnalogOutput.Text, "Installed", StringComparison.CurrentCultureIgnoreCase) )
			{
				//Analog output settings

				// I1/V1/Temp point 1 display value (3 bytes)[“0XX”]
				if( Convert.ToSingle( this.txtAnalogOutDisplay1.Text ) < 0 )
					s = "0-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtAnalogOutDisplay1.Text, 0) ) ).ToString("0000");
				else
					s = "0+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtAnalogOutDisplay1.Text, 0 ) ) ).ToString("0000");

				if( Upload( "44", address, s ) == false )
				{
					MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return false;			
				}

				frmProgress.CompleteStep( 1 );
				
				//I1/V1/Temp point 1 input value (4 bytes)[“2XXXX”]
				s = "2+00" + Convert.ToSingle( MVHelper.MoveDecimalPoint(txtAnalogOutOutput1.Text, 0) ).ToString("0000");

				if( Upload( "44", address, s ) == false )
				{
					MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return false;			
				}

				frmProgress.CompleteStep( 1 );

				// I1/V1/Temp point 2 display value (3 bytes)[“1XX”]
				if( Convert.ToSingle( this.txtAnalogOutDisplay2.Text ) < 0 )
					s = "1-00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtAnalogOutDisplay2.Text, 0) ) ).ToString("0000");
				else
					s = "1+00" + Math.Abs( Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtAnalogOutDisplay2.Text, 0 ) ) ).ToString("0000");

				if( Upload( "44", address, s ) == false )
				{
					MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return false;			
				}

				frmProgress.CompleteStep( 1 );

				//I1/V1/Temp point 2 input value (4 bytes)[“3XXXX”]
				s = "3+00" + Convert.ToSingle( MVHelper.MoveDecimalPoint(txtAnalogOutOutput2.Text, 0) ).ToString("0000");

				if( Upload( "44", address, s ) == false )
				{
					MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return false;			
				}

				frmProgress.CompleteStep( 1 );

				
				//Analog Output Sensor Break Behaviour (4 bytes)[“0XX”]                                           
				s = "0+00" + Convert.ToSingle( MVHelper.MoveDecimalPoint( this.txtSensorBreak.Text, 0) ).ToString("0000");
                
				if( Upload( "43", address, s ) == false )
				{
					MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
					return false;			
				}
				frmProgress.CompleteStep( 1 );
			}
			else
			{
				// Advances by 5 to stand for the five analog output commands skipped here, so the
				// progress total still adds up.
				frmProgress.CompleteStep( 5 ); //don't go out a retrieve the settings, but do the job.
				frmProgress.Refresh();
			}						
				
			return true;
		}
		#endregion

		#region Firmware 3.0 related
		/// <summary>
		/// Runs the whole 2.5 sequence first and stops if it reports failure. Brightness is sent
		/// only after everything else has gone out.
		/// </summary>
		private bool Upload30Settings( string address, FrmProgress frmProgress )
		{
			//Most of the settings are for the firmware version 2.0 + 2.5
			if( Upload25Settings( address, frmProgress ) == false )
			{
				return false;
			}
			#region Large Display settings

			//v. 3.0
			string s = (Convert.ToInt32(cbIntensity.SelectedIndex)+ 1).ToString();

			if( Upload( "19", address, s ) == false )
			{
				MessageBox.Show( "A communication error occurred. Please try your command again.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;			
			}

			frmProgress.CompleteStep( 1 );
			#endregion	
			return true;
		}
		#endregion

		#region Upload Settings -> individually calls version specific programming
		/// <summary>
		/// Reads the firmware version from the meter and runs the matching upload. Each newer
		/// version builds on the one below it. A version below 1.0 matches no branch, so nothing is
		/// sent, but the success message is still shown.
		/// </summary>
		private void UploadSettings( string address )
		{
			FrmProgress frmProgress = new FrmProgress();
			try
			{
				#region 1.x

				frmProgress.Show();

				FormParent.TelnodorComm.DetectFirmwareVersion( address );

				// The version ranges are checked in ascending order, so the lower bound of each
				// range is the upper bound of the range before it. For example, 2.4 runs the 2.0
				// sequence and 2.5 runs the 2.5 sequence.
				float fwVersion = Convert.ToSingle( FirmwareVersion, CultureInfo.InvariantCulture );
				bool written = true;

				if( fwVersion >= 1.0f && fwVersion < 2.0f )
				{
					written = Upload10Settings( address, frmProgress );
				}
				#endregion
				else if( fwVersion >= 2.0f && fwVersion < 2.5 )
				{
					written = Upload20Settings( address, frmProgress );
				}
				else if( fwVersion >= 2.5 && fwVersion < 3.0f )
				{
					written = Upload25Settings( address, frmProgress );
				}
				else if( fwVersion >= 3.0f )
				{
					written = Upload30Settings( address, frmProgress );
				}

				// A failed upload has already shown its message; it is neither reported nor logged
				// as written.
				if( !written )
				{
					frmProgress.Close();
					return;
				}

				// 33	S	All settings and configurations are saved to the memory and the display is reset. *S
				// (DONE ABOVE)

				frmProgress.Complete();

				// The timer sends ESC after 5 s to close the success MessageBox below. It can do
				// this because the timer ticks on the message loop that the MessageBox keeps
				// running.
				timer1.Interval = 5000;
				timer1.Enabled = true;
				// This sleep blocks the UI thread for 2 s while the progress form still shows
				// "complete".
				System.Threading.Thread.Sleep( 2000 );

				frmProgress.Close();

				this.toolStripStatusLabel1.Text = "Source of configuration: Meter at address " + address;
				MessageBox.Show( "Settings successfully written to the meter." );

				MVLogWriter.LogEvent( "Settings successfully written to meter #" + meterId.ToString( "00" ), false );
			}
			catch( Exception ex )
			{
				frmProgress.Close();

				StringBuilder sb = new StringBuilder();
				Exception inner = ex;

				// Walks the chain of inner exceptions so that each message and stack trace is
				// logged, not just the outer one.
				while( inner != null )
				{
					sb.AppendLine( inner.Message );
					sb.AppendLine( inner.StackTrace );
					inner = inner.InnerException;

					MVLogWriter.LogEvent( sb.ToString(), false );
				}

				string s = "Exception caught in UploadSettings: " + ex.Message;

				MVLogWriter.LogEvent( s, false );
				MessageBox.Show( s, "MeterView 3", MessageBoxButtons.OK );
			}

		}
		#endregion
		
		/// <summary>
		/// Turns itself off first so that ESC is sent only once for each upload.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			// SendKeys goes to whichever window is active, which is expected to be the success
			// MessageBox.
			SendKeys.Send("{ESC}");
		}

		#region event handler combo boxes
#region CombobBxes1
		private void cbRA1Mode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cbRA1Mode.SelectedItem.ToString() == "Alternating Operation"  )
			{
				// Unhooked so that setting relay 2 to alternating does not re-enter its handler
				// and set relay 1 back here. It is hooked up again right after.
				this.cbRA2Mode.SelectedIndexChanged -= new System.EventHandler(this.cbRA2Mode_SelectedIndexChanged);
				// Alternating mode drives both relays, so both combos must show it. Relay 2 is
				// locked until relay 1 leaves this mode.
				cbRA2Mode.SelectedItem = "Alternating Operation";
				this.cbRA2Mode.Enabled = false;
				this.cbRA2Mode.SelectedIndexChanged += new System.EventHandler(this.cbRA2Mode_SelectedIndexChanged);
			}
			else if(cbRA1Mode.SelectedItem.ToString() == "Relay Off (Disabled)")
			{
				cbRA2Mode.Enabled = true;
				txtRA1Delay.Enabled = false;
				txtRA1OffDelay.Enabled = false;
				txtRA1Reset.Enabled = false;
				txtRA1SetPoint.Enabled = false;
			}
			else
			{
				// Leaving alternating mode unlocks the other relay's combo.
				cbRA2Mode.Enabled = true;
				txtRA1Delay.Enabled = true;
				txtRA1OffDelay.Enabled = true;
				txtRA1Reset.Enabled = true;
				txtRA1SetPoint.Enabled = true;
			}
		}

		#region more comboBxes
		private void cbRA2Mode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cbRA2Mode.SelectedItem.ToString() == "Alternating Operation"  )
			{
				// Mirrors the relay 1 handler: unhooked to stop the two handlers calling each
				// other in a loop.
				this.cbRA1Mode.SelectedIndexChanged -= new System.EventHandler(this.cbRA1Mode_SelectedIndexChanged);
				cbRA1Mode.SelectedItem = "Alternating Operation";
				this.cbRA1Mode.Enabled = false;
				this.cbRA1Mode.SelectedIndexChanged += new System.EventHandler(this.cbRA1Mode_SelectedIndexChanged);

			}
			else if(cbRA2Mode.SelectedItem.ToString() == "Relay Off (Disabled)")
			{
				cbRA1Mode.Enabled = true;
				txtRA2Delay.Enabled = false;
				txtRA2OffDelay.Enabled = false;
				txtRA2Reset.Enabled = false;
				txtRA2SetPoint.Enabled = false;
			}
			else
			{
				cbRA1Mode.Enabled = true;
				txtRA2Delay.Enabled = true;
				txtRA2OffDelay.Enabled = true;
				txtRA2Reset.Enabled = true;
				txtRA2SetPoint.Enabled = true;
			}
		}
		#endregion
		#endregion

		#region Validating and Validated exact input values
		/// <summary>
		/// Checks the cutoff text and rewrites it to the current number of decimal places. It
		/// returns false when the value is not a number, is negative, or has more than four digits.
		/// On a range error the text is set to the nearest limit.
		/// </summary>
		private bool txtCutoff_Validate()
		{
			decimal d;
			if ( decimal.TryParse(txtCutoff.Text, out d) == false)
				return false;

			// checking no negatives
			if ( d < 0M)
			{
				txtCutoff.Text = "0";
				return false;
			}

			switch(displayDP)
			{
				case 0:

					// The "0." format rounds to a whole number. For example, 12.6 becomes "13" and
					// 12345 becomes too long, so it is set to "9999".
					txtCutoff.Text = d.ToString("0.");
					if(txtCutoff.Text.Length > 4)
					{
						txtCutoff.Text = "9999";
						return false;
					}
					break;

				case 1:

					// With one decimal the limit is 5 characters including the point. For example,
					// 1000.0 is 6 characters, so it is set to "999.9".
					txtCutoff.Text = d.ToString("0.0");
					if(txtCutoff.Text.Length > 5)
					{
						txtCutoff.Text = "999.9";
						return false;
					}
					break;

				case 2:

					txtCutoff.Text = d.ToString("0.00");
					
					if(txtCutoff.Text.Length > 5)
					{
						txtCutoff.Text = "99.99";
						return false;
					}
					break;

				case 3:

					txtCutoff.Text = d.ToString("0.000");

					if(txtCutoff.Text.Length > 5)
					{
						txtCutoff.Text = "9.999";
						return false;
					}
					break;
			}		

			return true;
		}

		
		private void txtCutoff_Validating(object sender, CancelEventArgs e)
		{
			if(!txtCutoff_Validate())
			{
				// Cancel keeps the focus in the text box until a valid cutoff is entered.
				e.Cancel = true;

				// The maximum depends on the decimal places. With displayDP 2 it would read as
				// 99.99.
				string max = MVHelper.MoveDecimalPoint("9999",displayDP);

				MessageBox.Show("Value must be between 0 and " + max + "\r\nSet to zero to disable.","Error");
			}
			
		}
		#endregion

		#region Set input type
		/// <summary>
		/// Maps the 8-bit input type code read from the meter to the combo index. These are the
		/// same codes Upload20Settings writes for each index. Both "00100011" and "00110011" map to
		/// index 2, but upload always writes back "00100011".
		/// </summary>
		public void SetInputType(string inputType)
		{
			//"00000000"

			if(inputType.Equals("00000000"))
			{
				cbInputType.SelectedIndex = 1;
			}
			else if(inputType.Equals("00100010"))
			{
				cbInputType.SelectedIndex = 3;
			}
			else if(inputType.Equals("00100011") || inputType.Equals("00110011"))
			{
				cbInputType.SelectedIndex = 2;
			}
			else if(inputType.Equals("00010001"))
			{
				cbInputType.SelectedIndex = 0;
			}
			else
			{
				MessageBox.Show("Invalid Input Type specified.", "MeterView 3", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		#endregion

		#region Set DP
		/// <summary>
		/// The reverse of the decimal point mapping on upload. Index 0 holds the most decimals
		/// ("011") and index 3 holds none ("110").
		/// </summary>
		public void SetDecimalPoint(string inputDP)
		{
			if(inputDP.Equals("110"))
			{
				cbDecimalI.SelectedIndex = 3;
			}
			else if(inputDP.Equals("010"))
			{
				cbDecimalI.SelectedIndex = 1;
			}
			else if(inputDP.Equals("001"))
			{
				cbDecimalI.SelectedIndex = 2;
			}
			else if(inputDP.Equals("011"))
			{
				cbDecimalI.SelectedIndex = 0;
			}
		}
		#endregion

		#region Set Sensor type
		/// <summary>
		/// Selects by item text, so the combo items must match these strings exactly. An unknown
		/// code leaves the selection unchanged.
		/// </summary>
		public void SetSensorType(string st)
		{
			switch (st)
			{
				case "0000":
					cbTempSensor.SelectedItem = "Type J";
					break;
				case "0001":
					cbTempSensor.SelectedItem = "Type K";
					break;
				case "0010":
					cbTempSensor.SelectedItem = "Type T";
					break;
				case "0011":
					cbTempSensor.SelectedItem = "Type T (0.1°)";
					break;
				case "0100":
					cbTempSensor.SelectedItem = "Type E";
					break;
				case "0101":
					cbTempSensor.SelectedItem = "100 Ohm Platinum RTD (385)";
					break;
				case "0110":
					cbTempSensor.SelectedItem = "100 Ohm Platinum RTD (392)";
					break;
			}

			
		}
		#endregion

		#region set temperiature
		/// <summary>
		/// Index 1 is Celsius and index 0 is Fahrenheit, which matches the unit bit that upload
		/// gets from Abs(SelectedIndex - 1).
		/// </summary>
		public void SetTempUnits(string s)
		{
			//0 is C
			//1 is F
			if(s.Equals("0"))
				cbTemperature.SelectedIndex = 1;
			else
				cbTemperature.SelectedIndex = 0;
		}

      #endregion
      #endregion
   }
}
