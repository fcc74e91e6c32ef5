// Stand-in for AutoInit_multi_port_driver.exe, the device's tool that loads the drivers of the
// multi-port serial modules. It only says that it started.
using System;

namespace AutoInit_multi_port_driver
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("AutoInit_multi_port_driver: started.");
        }
    }
}
