namespace Tools.ServiceReference1 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.IService1")]
    public interface IService1 {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/sum", ReplyAction="http://tempuri.org/IService1/sumResponse")]
        int sum(int value1, int value2);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/sum", ReplyAction="http://tempuri.org/IService1/sumResponse")]
        System.Threading.Tasks.Task<int> sumAsync(int value1, int value2);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/concatenate", ReplyAction="http://tempuri.org/IService1/concatenateResponse")]
        string concatenate(string str1, string str2);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/concatenate", ReplyAction="http://tempuri.org/IService1/concatenateResponse")]
        System.Threading.Tasks.Task<string> concatenateAsync(string str1, string str2);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/checkForSerial", ReplyAction="http://tempuri.org/IService1/checkForSerialResponse")]
        string[] checkForSerial(string serial, string token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/checkForSerial", ReplyAction="http://tempuri.org/IService1/checkForSerialResponse")]
        System.Threading.Tasks.Task<string[]> checkForSerialAsync(string serial, string token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/updateOrInsertClientDetails", ReplyAction="http://tempuri.org/IService1/updateOrInsertClientDetailsResponse")]
        string updateOrInsertClientDetails(bool isInsert, string serial, string Name, string Address, string programname, bool IsTrial, System.DateTime TrialLastDate, string AdminRemarks, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/updateOrInsertClientDetails", ReplyAction="http://tempuri.org/IService1/updateOrInsertClientDetailsResponse")]
        System.Threading.Tasks.Task<string> updateOrInsertClientDetailsAsync(bool isInsert, string serial, string Name, string Address, string programname, bool IsTrial, System.DateTime TrialLastDate, string AdminRemarks, string email);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/getDataTable", ReplyAction="http://tempuri.org/IService1/getDataTableResponse")]
        System.Data.DataTable getDataTable(string selectCommand, string tablename, string token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/getDataTable", ReplyAction="http://tempuri.org/IService1/getDataTableResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> getDataTableAsync(string selectCommand, string tablename, string token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/delete_1_registration", ReplyAction="http://tempuri.org/IService1/delete_1_registrationResponse")]
        string delete_1_registration(string serialNumber, string token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IService1/delete_1_registration", ReplyAction="http://tempuri.org/IService1/delete_1_registrationResponse")]
        System.Threading.Tasks.Task<string> delete_1_registrationAsync(string serialNumber, string token);
    }
}
