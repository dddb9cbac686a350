using System.Text.RegularExpressions;
using System.Text;
using System;

/**
 * Holds the information for the current player
 */
public class PlayerDefinition 
{
   public static readonly int EMPTY_PLAYER_DEFINITION_TOSTRING_LENGTH = new PlayerDefinition().ToString().Length;
    
   private int key1 = 0;
   private int key2 = 0;
   private int key3 = 0;
    private bool isUpdatedOnServer = false;
    
    //serialized fields
    private string name = string.Empty;
    private string email = string.Empty;
    private string country = string.Empty;
    private bool showScoresOnExit = true;
    private int sexx = 0;//0 = no info about sexx; 1 = male; 2 = female
    private int yearsOld = 0; //0 = no info about years old;
    private bool synchronize = false; 
    private string password = string.Empty;
    private string signature = string.Empty;
    
    
    
    /**
     * this method return keys with index - 1
     */
    public int GetKey1()
    {
        return key1;
    }
    
    /**
     * this method return keys with index - 2
     */
    public int GetKey2()
    {
        return key2;
    }
    
    /**
     * this method return keys with index - 3
     */
    public int GetKey3()
    {
        return key3;
    }
    
    /**
     * Represent this class as a string
     */
    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        
        builder.Append(name);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR );
        builder.Append(email);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(country);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(showScoresOnExit);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(sexx);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(yearsOld);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(synchronize);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(password);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(signature);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(key1);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(key2);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(key3);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        builder.Append(isUpdatedOnServer);
        builder.Append(GlobalUtils.INNER_STRING_SEPARATOR);
        
        return builder.ToString();
    }
    
    /**
     * Creates a PlayerDefinition instance from the specified string
     * representing the serialized definition of a PlayerDefinition
     * 
     * @param p_string the string representing the serialized define of a PlayerDefinition
     * @return true
     */
    public bool FromString(string p_string)
    {
        bool l_result = true;
        
        int l_i0 = 0;
        int l_i1 = 0;
        
        if(p_string != null)
        {
            //local variables used in the following function definition
            string SEP = GlobalUtils.INNER_STRING_SEPARATOR;
            int INC = GlobalUtils.INNER_STRING_SEPARATOR.Length;
            
            Func<string, int, string> getCurrentToken = 
                (string l_s, int l_max) => 
            {
                string l_tok = null;

                l_i1 = l_s.IndexOf(SEP, l_i0);

                if(l_i1 >= 0)
                {
                    if(l_i1 > l_i0)
                    {
                        l_tok = l_s.Substring(l_i0, l_i1 - l_i0);
                        l_tok = l_tok.Substring(0, Math.Min(l_max, l_tok.Length));
                    }

                    l_i0 = l_i1 + INC;
                }

                return l_tok;
            };       
            
            name = getCurrentToken(p_string, 20);
            if(!IsPlayerNameValid(name))
            { 
                name = string.Empty; 
            }
            
            email = getCurrentToken(p_string, 30);
            if(!IsEmailValid(email))
            { 
                email = string.Empty; 
            }

            country = getCurrentToken(p_string, 20);
            
            try
            {
                showScoresOnExit = bool.Parse(getCurrentToken(p_string, 5));
                sexx = int.Parse(getCurrentToken(p_string, 1));
                yearsOld = int.Parse(getCurrentToken(p_string, 2));
                synchronize = bool.Parse(getCurrentToken(p_string, 5));
                password = getCurrentToken(p_string, 20);
                signature = getCurrentToken(p_string, 50);
                if(signature != null)
                {
                    signature = signature.Replace("<", GlobalUtils.INNER_STRING_SEPARATOR_REPLACEMENT);
                    signature = signature.Replace(">", GlobalUtils.INNER_STRING_SEPARATOR_REPLACEMENT);
                }
                key1 = int.Parse(getCurrentToken(p_string, 200));
                key2 = int.Parse(getCurrentToken(p_string, 200));
                key3 = int.Parse(getCurrentToken(p_string, 200));
                isUpdatedOnServer = bool.Parse(getCurrentToken(p_string, 5));
            }
            catch(Exception)
            {
            }
            finally
            {
                if(password == null)
                {
                    password = string.Empty;
                }
                if(signature == null)
                {
                    signature = string.Empty;
                }
                if(country == null)
                {
                    country = string.Empty;
                }
            }
        }
        
        return l_result;
    }
   
    /**
     * Check the name of the player
     */
    public bool IsPlayerNameValid()
    {
        return IsPlayerNameValid(GetName());
    }
    
    public static bool IsPlayerNameValid(string p_name)
    {
        bool l_result = false;
        
        Regex l_r = new Regex(@"\W");
                
        if((p_name != null) && (p_name.Length > 0))
        {
            l_result = !l_r.IsMatch(p_name);
        }
        
        return l_result;
    }
    
    /**
     * Check the string representation of the email
     * 
     * @param p_email the string representation of an email account
     * @return true if the email definition is valid, false otherwise
     */
    public static bool IsEmailValid(string p_email)
    {
        bool l_result = false;
        
        Regex l_r = new Regex(@"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+(?:[a-z]{2,6}|cat|com|coop|org|pro|tel|travel|xxx|net|edu|gov|mil|biz|info|mobi|name|aero|asia|jobs|museum)\b");
        
        if(p_email != null)
        {
            l_result = l_r.IsMatch(p_email.ToLower());
        }
        
        return l_result;
    }
    
    /**
     * Check the years old amount
     * 
     * @param p_yearsOld the years old information value
     * @return true if valid, false otherwise
     */
    public static bool IsYearsOldValid(int p_yearsOld)
    {
        return ((p_yearsOld >= 0) && (p_yearsOld <= 99)); 
    }
    
    /**
     * Check the years old amount
     * 
     * @param p_yearsOld the years old information value
     * @return true if valid, false otherwise
     */
    public static bool IsYearsOldValid(string p_yearsOld)
    {
        int l_yearsOld = -1;
        try
        {
            l_yearsOld = int.Parse(p_yearsOld);
        }
        catch(Exception)
        {
        }
        
        return IsYearsOldValid(l_yearsOld);
    }
    
    /**
     * Sets a new name for the player
     * 
     * @param p_name the new name of the player
     * @return true if the name was changed, false otherwise
     */
    public bool SetName(string p_name)
    {
        bool l_result = IsPlayerNameValid(p_name);
        if(l_result)
        {
            name = p_name;
        }
        return l_result;
    }
    
    /**
     * Gets the name of the player
     * 
     * @return the name of the player
     */
    public string GetName()
    {
        return name;
    }
    
    /**
     * Sets a new email for the palyer
     * 
     * @param p_email the new email
     * @return true if the email was changed, false otherwise
     */
    public bool SetEmail(string p_email)
    {
        bool l_result = IsEmailValid(p_email);
        if(l_result)
        {
            email = p_email;
        }
        return l_result;
    }

    /**
     * Gets the email of the player
     * 
     * @return the email of the player
     */
    public string GetEmail()
    {
        return email;
    }
    
    /**
     * Sets the scores show - option, true if it has to be shown, false otherwise
     * 
     * @param the scores show - option
     */
    public void SetShowScoresOnExit(bool p_isShow)
    {
        showScoresOnExit = p_isShow;
    }
    
    /**
     * Gets the status of the scores option
     * 
     * @return true if show scores option is set to true, false otherwise
     */
    public bool GetShowScoresOnExit()
    {
        return showScoresOnExit;
    }
    
    /**
     * Sets the sex of the player
     * 
     * @param the sex of the player(0 = no info; 1 = male; 2 = female)
     */
    public void SetSex(int p_sex)
    {
        sexx = p_sex;//0 = no info; 1 = male; 2 = female
    }
    
    /**
     * Gets the sex of the player
     * 
     * @return the sex of the player(0 = no info; 1 = male; 2 = female)
     */
    public int GetSex()
    {
        return sexx;//0 = no info; 1 = male; 2 = female
    }
    
    /**
     * Sets the years old value
     * 
     * @param the years old value
     * @return true if the years old value was set, false otherwise
     */
    public bool SetYearsOld(int p_yearsOld)
    {
        bool l_result = false;
        
        if(IsYearsOldValid(p_yearsOld))
        {
            yearsOld = p_yearsOld;
            l_result = true;
        }
        
        return l_result;
    }
    
    /**
     * Gets the years old value
     * 
     * @return the years old value
     */
    public int GetYearsOld()
    {
        return yearsOld;
    }
    
    /**
     * Sets the synchronization to be on or off
     * 
     * @param the new synchronize state, true to synchronize with the server, false otherwise
     */
    public void SetSynchronization(bool p_isSync)
    {
        synchronize = p_isSync; 
    }
    
    /**
     * Gets the current synchronization state
     * 
     * @return true if synchronizing with the server is on, false otherwise
     */
    public bool GetSynchronization()
    {
        return synchronize;
    }
    
    /**
     * Sets the player password
     * 
     * @param the new player password
     */
    public void SetPassword(string p_password)
    {
        password = p_password;
    }
    
    /**
     * Gets the player password
     * 
     * @return the player password
     */
    public string GetPassword()
    {
        return password;
    }
    
    /**
     * Sets the player signature
     * 
     * @param the new player signature
     */
    public void SetSignature(string p_signature)
    {
        signature = p_signature.Replace(GlobalUtils.INNER_STRING_SEPARATOR, GlobalUtils.INNER_STRING_SEPARATOR_REPLACEMENT);
    }
    
    /**
     * Gets the player signature
     * 
     * @return the player signature
     */
    public string GetSignature()
    {
        return signature;
    }
    
    /**
     * Sets the values for key1, key2 and key3
     * 
     * @param the first key
     * @param the second key
     * @param the third key
     */
    public void SetKeys123(int p_1, int p_2, int p_3)
    {
        key1 = p_1;
        key2 = p_2;
        key3 = p_3;
    }
    
    /**
     * Returns true if the keys are all defined, false otherwise
     * 
     * @return true if the keys are defined
     */
    public bool IsKeysDefined()
    {
        return ((key1 != 0) && (key2 != 0) && (key3 != 0));
    }
    
    /**
     * Sets the flag indicating that the keys are defined on server or not
     * 
     * @param p_v the new value of this flag, i.e true for keys defined
     * false otherwise
     */
    public void SetIsUpdatedOnServer(bool p_v)
    {
        isUpdatedOnServer = p_v;
    }
    
    /**
     * Returns true if the keys are defined on the server, false otherwise
     * 
     * @return true if the keys are defined on server, false otherwise
     */
    public bool IsUpdatedOnServer()
    {
        return isUpdatedOnServer;
    }
    
    public void SetCountry(string p_v)
    {
        if((p_v != null) && (p_v.Length < 21))
        {
            country = p_v;
        }
    }
    
    public string GetCountry()
    {
        return country;
    }
}
